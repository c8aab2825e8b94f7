using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the pools of signs and misc decor to be deployed onto the buildings themselves.
/// </summary>
public class BuildingDecorPool : MonoBehaviour {
    public PrefabPicks signageOptions;
    public PrefabPicks smallSignOptions;
    public PrefabPicks roofDecorOptions;
    public PrefabPicks miscDecorOptions;
    public float signDespawnDistance = 500f;
    public float decorDespawnDistance = 200f;
    public int signageCap = 20;
    public int smallSignCap = 50;
    public int roofDecorCap = 50;
    public int miscDecorCap = 50;

    List<GameObject> signage = new List<GameObject>();
    List<GameObject> smallSignage = new List<GameObject>();
    List<GameObject> miscDecor = new List<GameObject>();
    List<GameObject> roofDecor = new List<GameObject>();

    Transform playerArea;

    /// <summary>
    /// Defaults equal the squares of the default distances, 500 and 200. OnEnable recomputes them
    /// from the fields.
    /// </summary>
    float signDespawnSquared = 250000f;
    float decorDespawnSquared = 40000f;

    private void OnEnable() {
        playerArea = GameObject.FindGameObjectWithTag("MoveArea").transform;
        decorDespawnSquared = decorDespawnDistance * decorDespawnDistance;
        signDespawnSquared = signDespawnDistance * signDespawnDistance;
    }

    /// <summary>
    /// Retrieve a sign from the pools. Returns null if none are available which will prevent a 
    /// sign from being placed onto a building, but this shouldn't be an issue during gameplay
    /// </summary>
    public GameObject GetSign() {
        // Signs use the longer despawn radius and decor the shorter one.
        return GetDecor(signageCap, ref signageOptions, ref signage, signDespawnSquared);
    }

    /// <summary>
    /// Retrieve a small sign from the pools. Returns null if none are available which will prevent a 
    /// sign from being placed onto a building, but this shouldn't be an issue during gameplay
    /// </summary>
    public GameObject GetSmallSign() {
        return GetDecor(smallSignCap, ref smallSignOptions, ref smallSignage, signDespawnSquared);
    }

    /// <summary>
    /// Retrieves a roof decorative object from the pool. Null if none are available.
    /// </summary>
    public GameObject GetRoofDecor() {
        return GetDecor(roofDecorCap, ref roofDecorOptions, ref roofDecor, decorDespawnSquared);
    }

    /// <summary>
    /// Retrieves a miscellaneous decorative object from the pool. Null if none are available.
    /// </summary>
    public GameObject GetMiscDecor() {
        return GetDecor(miscDecorCap, ref miscDecorOptions, ref miscDecor, decorDespawnSquared);
    }

    GameObject GetDecor(int capacity, ref PrefabPicks options, ref List<GameObject> currentList, float despawnSquared) {
        // At cap, only the oldest entry is tested. If it is still ahead or close, null is returned
        // even when other entries are free.
        if (currentList.Count >= capacity) {
            GameObject returnSign = currentList[0];
            Vector3 vectorToSign = returnSign.transform.position - playerArea.position;
            // Reusable only when the object is behind the player area and at least the despawn
            // distance away. Squared lengths avoid a square root.
            if (Vector3.Dot(vectorToSign, playerArea.forward) < 0f && vectorToSign.sqrMagnitude >= despawnSquared) {
                returnSign.SetActive(true);
                currentList.RemoveAt(0);
                // The reused entry moves to the end, so the head stays the oldest.
                currentList.Add(returnSign);
                return returnSign;
            }
            return null;
        }
        else {
            // New instances are parented to this pool and stay active.
            Transform newReturn = Instantiate(options.GetRandomPick(), transform);
            currentList.Add(newReturn.gameObject);
            return newReturn.gameObject;
        }
    }
}
