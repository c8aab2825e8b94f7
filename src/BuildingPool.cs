/*
 * Supplies building instances by type from seven capped pools. Each pool is a linked list whose
 * head is the next building to hand out. Below a pool's cap, GetBuilding instantiates a random
 * prefab from that type's options. At the cap it takes the head, reactivates it and moves it to
 * the tail. HideBuilding deactivates a building and moves its node back to the head, so hidden
 * buildings are reused before ones still in view. Each Building stores its own type and list node,
 * which is how HideBuilding finds the right pool and unlinks it without searching.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains and deploys buildings, keeping a pool for each building type.
/// If a pool hasn't reached its cap, a new building is created and added to it, otherwise one is reused from the pool.
/// </summary>
public class BuildingPool : MonoBehaviour{
    /// <summary>
    /// Not meant to be set by hand: OnValidate recomputes it as whatever probability the other
    /// three chances leave over.
    /// </summary>
    [HideInInspector] public float simpleChance = 0.8f;
    public BuildingScale simpleScale = new BuildingScale(1f, 1.5f);
    [Range(0f, 1f)] public float smallChance = 0.13f;
    public BuildingScale smallScale = new BuildingScale(1f, 1.5f);
    [Range(0f, 1f)] public float medChance = 0.04f;
    public BuildingScale medScale = new BuildingScale(1f, 1.5f);
    [Range(0f, 1f)] public float largeChance = 0.03f;
    public BuildingScale largeScale = new BuildingScale(1f, 1f);
    public bool preInstantiatePool;

    /// <summary>
    /// Each flag is passed to GetRandomPick when a new building of that type is created; the Short
    /// pool has no flag and always passes false.
    /// </summary>
    public bool simpleUniqueOnly;
    public bool smallUniqueOnly;
    public bool mediumUniqueOnly;
    public bool largeUniqueOnly;
    public bool megaUniqueOnly = true;
    public bool clusterUniqueOnly = true;

    public int simpleBuildingCap = 280;
    public int smallBuildingCap = 60;
    public int mediumBuildingCap = 20;
    public int largeBuildingCap = 10;
    public int megaBuildingCap = 3;
    public int clusterBuildingCap = 6;
    public int shortBuildingCap = 40;
    /// <summary>
    /// In each list the head is the next building to reuse and the tail is the one handed out most
    /// recently.
    /// </summary>
    LinkedList<GameObject> simpleBuildings = new LinkedList<GameObject>();
    LinkedList<GameObject> smallBuildings = new LinkedList<GameObject>();
    LinkedList<GameObject> medBuildings = new LinkedList<GameObject>();
    LinkedList<GameObject> largeBuildings = new LinkedList<GameObject>();
    LinkedList<GameObject> megaBuildings = new LinkedList<GameObject>();
    LinkedList<GameObject> clusterBuildings = new LinkedList<GameObject>();
    LinkedList<GameObject> shortBuildings = new LinkedList<GameObject>();

    public PrefabPicks simpleBuildingOptions;
    public PrefabPicks smallBuildingOptions;
    public PrefabPicks mediumBuildingOptions;
    public PrefabPicks largeBuildingOptions;
    public PrefabPicks megaBuildingOptions;
    public PrefabPicks clusterBuildingOptions;
    public PrefabPicks shortBuildingOptions;

    private void Awake() {
        // Fills the Simple, Small, Medium, Large and Short pools to their caps up front and leaves
        // every building inactive; Mega and Cluster are still created on demand. Each call here is
        // below the cap, so it always instantiates and grows the count, which is what ends each
        // loop.
        if (preInstantiatePool) {
            while (simpleBuildings.Count < simpleBuildingCap) {
                GetBuilding(BuildingType.Simple).SetActive(false);
            }
            while (smallBuildings.Count < smallBuildingCap) {
                GetBuilding(BuildingType.Small).SetActive(false);
            }
            while (medBuildings.Count < mediumBuildingCap) {
                GetBuilding(BuildingType.Medium).SetActive(false);
            }
            while (largeBuildings.Count < largeBuildingCap) {
                GetBuilding(BuildingType.Large).SetActive(false);
            }
            while (shortBuildings.Count < shortBuildingCap) {
                GetBuilding(BuildingType.Short).SetActive(false);
            }
        }
    }

    /// <summary>
    /// If pool hasn't reached cap, gets a new random building and returns it. Otherwise pulls an inactive one from the pool and returns it.
    /// </summary>
    public GameObject GetBuilding(BuildingType type) {
        // The default branch covers Simple and any value not listed, so unlisted types fall into
        // the Simple pool.
        switch (type) {
            default:
                return GetBuilding(type, ref simpleBuildings, ref simpleBuildingOptions, simpleBuildingCap, simpleUniqueOnly);
            case BuildingType.Small:
                return GetBuilding(type, ref smallBuildings, ref smallBuildingOptions, smallBuildingCap, smallUniqueOnly);
            case BuildingType.Medium:
                return GetBuilding(type, ref medBuildings, ref mediumBuildingOptions, mediumBuildingCap, mediumUniqueOnly);
            case BuildingType.Large:
                return GetBuilding(type, ref largeBuildings, ref largeBuildingOptions, largeBuildingCap, largeUniqueOnly);
            case BuildingType.Mega:
                return GetBuilding(type, ref megaBuildings, ref megaBuildingOptions, megaBuildingCap, megaUniqueOnly);
            case BuildingType.Cluster:
                return GetBuilding(type, ref clusterBuildings, ref clusterBuildingOptions, clusterBuildingCap, clusterUniqueOnly);
            case BuildingType.Short:
                return GetBuilding(type, ref shortBuildings, ref shortBuildingOptions, shortBuildingCap, false);
        }
    }

    /// <summary>
    /// If pool hasn't reached cap, gets a new random building from options and returns it. Otherwise pulls an inactive one from the object pool and returns it.
    /// </summary>
    private GameObject GetBuilding(BuildingType type, 
        ref LinkedList<GameObject> objectPool, 
        ref PrefabPicks options, 
        float capacity, 
        bool ensureUniquePick) {

        GameObject returnBuilding;
        // capacity arrives as a float and the int count is compared against it directly. At the
        // cap the head node is taken whether or not that building is still active, which is why
        // HideBuilding parks hidden buildings at the head.
        if (objectPool.Count >= capacity) {
            returnBuilding = objectPool.First.Value;
            returnBuilding.SetActive(true);
            objectPool.RemoveFirst();
            Building building = returnBuilding.GetComponent<Building>();
            // Type and node are rewritten on every hand-out so HideBuilding can later find the
            // pool and unlink this building in constant time.
            building.type = type;
            building.BuildingPoolNode = objectPool.AddLast(returnBuilding);
            return returnBuilding;
        }
        else {
            // New instances become children of this object and join the tail of the pool, raising
            // the count by one toward the cap.
            Transform b = Instantiate(options.GetRandomPick(ensureUniquePick), transform);
            Building building = b.gameObject.GetComponent<Building>();
            building.type = type;
            building.BuildingPoolNode = objectPool.AddLast(b.gameObject);
            return b.gameObject;
        }
    }

    private void OnValidate() {
        // Each later chance is clamped to what the earlier ones leave, so the four always sum to
        // 1. Example: small 0.9 with medium set to 0.2 gives medium 0.1, large 0 and simple 0. The
        // defaults 0.13, 0.04 and 0.03 give simple 0.8.
        smallChance = Mathf.Clamp(smallChance, 0f, 1f);
        medChance = Mathf.Clamp(medChance, 0f, 1f - smallChance);
        largeChance = Mathf.Clamp(largeChance, 0f, 1f - smallChance - medChance);
        simpleChance = 1f - smallChance - medChance - largeChance;
    }

    /// <summary>
    /// Scratch reference that HideBuilding reassigns on every call; it starts out pointing at a
    /// throwaway list.
    /// </summary>
    LinkedList<GameObject> hidePool = new LinkedList<GameObject>();

    public void HideBuilding(Building building) {
        // Simple is the fallback for any type the switch below does not name.
        hidePool = simpleBuildings;
        switch (building.type) {
            case BuildingType.Small:
                hidePool = smallBuildings;
                break;
            case BuildingType.Medium:
                hidePool = medBuildings;
                break;
            case BuildingType.Large:
                hidePool = largeBuildings;
                break;
            case BuildingType.Mega:
                hidePool = megaBuildings;
                break;
            case BuildingType.Cluster:
                hidePool = clusterBuildings;
                break;
            case BuildingType.Short:
                hidePool = shortBuildings;
                break;
        }
        // A building with no stored node is only deactivated and is not moved in any list.
        // Otherwise moving its node to the head makes it the next one GetBuilding reuses.
        if (building.BuildingPoolNode != null) {
            hidePool.Remove(building.BuildingPoolNode);
            building.BuildingPoolNode = hidePool.AddFirst(building.gameObject);
        }
        building.gameObject.SetActive(false);
    }
}
