/*
 * Places a pooled building at this placer's position and returns it. The type is fixed for Mega
 * and Cluster placers and otherwise drawn at random from the pool's chances. The building, taken
 * from the BuildingPool or passed in for reuse, gets the placer's rotation plus a random yaw and a
 * uniform random scale from the pool's range for its type. A building that overlaps a road is
 * hidden back in the pool, and on an overpass an ordinary building is swapped for a short one. The
 * pool is looked up lazily through the object tagged CityContainer.
 */
using UnityEngine;

/// <summary>
/// Inspector-editable range for the uniform scale factor; the pool holds one per building size.
/// </summary>
[System.Serializable]
public class BuildingScale
{
    public float min = 1f;
    public float max = 1.5f;

    public BuildingScale(float _min, float _max)
    {
        min = _min;
        max = _max;
    }
}

public class BuildingPlacer : MonoBehaviour
{
    [SerializeField] public BuildingPlacerType placementType;
    private BuildingPool pool;

    private Collider roadChunkHit;
    private GameObject bldgObject;

    private Building building;

    void Start()
    {
        Destroy(GetComponent<Collider>());
    }

    /// <summary>
    /// Passing existingToUse repositions that building instead of taking a new one from the pool;
    /// the returned building may already be hidden if it hit a road.
    /// </summary>
    public Building PlaceBuilding(Building existingToUse = null)
    {
        if(pool == null)
        {
            pool = GameObject.FindGameObjectWithTag("CityContainer").GetComponent<BuildingPool>();
        }
        BuildingType buildingType = BuildingType.Simple;
        if (placementType == BuildingPlacerType.Mega)
        {
            buildingType = BuildingType.Mega;
        }
        else if (placementType == BuildingPlacerType.Cluster)
        {
            buildingType = BuildingType.Cluster;
        }
        else
        {
            buildingType = SelectBuildingType();
        }

        if(existingToUse == null)
        {
            bldgObject = pool.GetBuilding(buildingType);
        }
        else
        {
            bldgObject = existingToUse.gameObject;
        }
        building = existingToUse == null ? bldgObject.GetComponent<Building>() : existingToUse;

        float min = 1f;
        float max = 1f;
        // Types without a case, such as Mega and Cluster, keep a scale range of 1 to 1, so they
        // are never resized.
        switch (buildingType)
        {
            case BuildingType.Simple:
            case BuildingType.Short:
                min = pool.simpleScale.min;
                max = pool.simpleScale.max;
                break;
            case BuildingType.Small:
                min = pool.smallScale.min;
                max = pool.smallScale.max;
                break;
            case BuildingType.Medium:
                min = pool.medScale.min;
                max = pool.medScale.max;
                break;
            case BuildingType.Large:
                min = pool.largeScale.min;
                max = pool.largeScale.max;
                break;
        }

        bldgObject.transform.position = transform.position;

        // The integer Random.Range excludes its upper bound, giving 0, 1, 2 or 3 quarter turns;
        // clusters instead get any angle.
        float yawAngle = Random.Range(0, 4) * 90f; // 0 - 270 in increments of 90
        if(buildingType == BuildingType.Cluster)
        {
            yawAngle = Random.Range(0f, 360f);
        }
        // Copies the placer's rotation, then adds the yaw about world up so a tilted placer stays
        // tilted.
        bldgObject.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
        bldgObject.transform.Rotate(Vector3.up, yawAngle, Space.World);

        float scale = Random.Range(min, max);

        bldgObject.transform.localScale = new Vector3(scale, scale, scale);

        // CollidesWithRoad fills roadChunkHit with the road collider that was hit.
        if (building.CollidesWithRoad(ref roadChunkHit))
        {
            pool.HideBuilding(building);

            // Short buildings are excluded so the replacement cannot trigger another replacement.
            if(roadChunkHit.gameObject.tag == "Overpass" && building.type != BuildingType.Cluster && building.type != BuildingType.Mega && building.type != BuildingType.Short)
            {
                building = PlaceShortBuilding();
                bldgObject = building?.gameObject;
            }
        }

        // Hidden buildings are not given an owner placer.
        if (bldgObject.activeSelf)
        {
            building.PlacedBy = this;
        }
        
        return building;
    }

    public Building PlaceShortBuilding()
    {
        if (pool == null)
        {
            pool = GameObject.FindGameObjectWithTag("CityContainer").GetComponent<BuildingPool>();
        }
        BuildingType buildingType = BuildingType.Short;

        bldgObject = pool.GetBuilding(buildingType);
        building = bldgObject.GetComponent<Building>();

        // Short buildings use a fixed 0.85 to 1 scale instead of a pool range.
        float min = 0.85f;
        float max = 1f;
        
        bldgObject.transform.position = transform.position;

        float yawAngle = Random.Range(0, 4) * 90f; // 0 - 270 in increments of 90

        // Here the yaw is added straight to the Euler y angle rather than rotated about world up.
        bldgObject.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + yawAngle, transform.eulerAngles.z);

        float scale = Random.Range(min, max);

        bldgObject.transform.localScale = new Vector3(scale, scale, scale);

        // If even the short building overlaps a road it is hidden too, with no further fallback.
        if (building.CollidesWithRoad(ref roadChunkHit))
        {
            pool.HideBuilding(building);
        }

        return building;
    }

    /// <summary>
    /// Chances are cumulative, largest first: with large 0.1, medium 0.2 and small 0.3, rand below
    /// 0.1 gives Large, below 0.3 Medium, below 0.6 Small, and the remaining 0.4 Simple. A zero
    /// chance skips its tier entirely.
    /// </summary>
    private BuildingType SelectBuildingType()
    {
        float rand = Random.Range(0f, 1f);

        if (pool.largeChance > 0 && rand < pool.largeChance)
        {
            return BuildingType.Large;
        }
        else if (pool.medChance > 0 && rand < pool.medChance + pool.largeChance)
        {
            return BuildingType.Medium;
        }
        else if (pool.smallChance > 0 && rand < pool.smallChance + pool.medChance + pool.largeChance)
        {
            return BuildingType.Small;
        }
        else
        {
            return BuildingType.Simple;
        }
    }
}
