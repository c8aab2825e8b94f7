/*
 * Measures the building's box once, lazily, from its BoxCollider or else from its collider's world
 * bounds, and uses that box to test for overlap with the road layers. On overlap it shrinks the
 * building uniformly and tests again until it clears or can no longer shrink. Every public
 * accessor runs Init first if it has not run yet, so callers can use them before Awake. It also
 * passes material application on to child property blocks, and it shows or hides child pillars
 * based on each pillar's own road check.
 */
using System.Collections.Generic;
using UnityEngine;

/**
* A static object that appears in the distance, which the player will drive by.
*/
public class Building : MonoBehaviour
{

    public bool canDownscale = true;            // whether this building can have its scale reduced for collisions
    public bool isClusterBuilding;

    // components
    private BuildingMaterialPropertyBlock[] buildingMPBs = new BuildingMaterialPropertyBlock[0];
    private LayerMask collisionLayers = 134225920;
    /// <summary>
    /// A single-slot buffer, so only the first overlapping collider is kept; it is handed back
    /// through roadHit.
    /// </summary>
    private Collider[] roadCollisions = new Collider[1];
    /// <summary>
    /// Stays empty until FindPillars fills it.
    /// </summary>
    private Pillar[] pillars = new Pillar[0];

    // dimensions
    private Vector3 center;
    /// <summary>
    /// Both are recomputed on every CollidesWithRoad call from the current scale.
    /// </summary>
    private Vector3 adjustedCenter;
    private Vector3 extents;
    private Vector3 scaledExtents;
    private bool initialized;

    // sub components
    private SignagePlacer decorPlacer;

    // properties
    [HideInInspector]
    public BuildingType type;                   // what area decoration this building is on this side of the road

    public BuildingPlacer PlacedBy { get; set; }

    public float BuildingHeight
    {
        get {
            if (!initialized)
            {
                Init();
            }
            // extents are unscaled half sizes, so height is twice the half height times the local
            // y scale; for example, a half height of 5 at scale 1.5 gives 15.
            return extents.y * 2.0f * transform.localScale.y;
        }
    }

    public Vector3 HalfExtents
    {
        get {
            if (!initialized)
            {
                Init();
            }
            return extents;
        }
    }

    public LinkedListNode<GameObject> BuildingPoolNode { get; set; }

    private void Init()
    {
        buildingMPBs = GetComponentsInChildren<BuildingMaterialPropertyBlock>(true);
        decorPlacer = GetComponent<SignagePlacer>();
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider)
        {
            // BoxCollider size is in local space, so halving it gives unscaled half extents.
            extents = new Vector3(boxCollider.size.x / 2.0f, boxCollider.size.y / 2.0f, boxCollider.size.z / 2.0f);
            center = boxCollider.center;
        }
        else
        {
            Bounds boxBounds = GetComponent<Collider>().bounds;
            // Bounds are in world space and already scaled, so only the local scale is divided
            // out; the center is taken relative to the local position.
            extents = new Vector3(boxBounds.extents.x / transform.localScale.x, boxBounds.extents.y / transform.localScale.y, boxBounds.extents.z / transform.localScale.z);
            center = boxBounds.center - transform.localPosition;
        }
        initialized = true;
    }

    private void Awake()
    {
        if (!initialized)
        {
            Init();
        }
    }

    public void ApplyMaterialProperties()
    {
        if (!initialized)
        {
            Init();
        }
        foreach (BuildingMaterialPropertyBlock mpb in buildingMPBs)
        {
            mpb.ApplyMaterialProperties();
        }
    }

    /**
    * Whether any part of this building currently collides with the road.
    */
    public bool CollidesWithRoad(ref Collider roadHit)
    {
        if (!initialized)
        {
            Init();
        }
        // The scale is reapplied on every call because a previous pass may have shrunk the
        // building.
        scaledExtents = new Vector3(extents.x * transform.localScale.x, extents.y * transform.localScale.y, extents.z * transform.localScale.z);
        adjustedCenter = new Vector3(center.x * transform.localScale.x, center.y * transform.localScale.y, center.z * transform.localScale.z);
        // Rotates the local center offset so it points the same way as the building.
        adjustedCenter = transform.rotation * adjustedCenter;
        // QueryTriggerInteraction.Collide also counts trigger colliders as hits.
        if (Physics.OverlapBoxNonAlloc(transform.position + adjustedCenter, scaledExtents, roadCollisions, transform.rotation, collisionLayers, QueryTriggerInteraction.Collide) > 0)
        {
            // Only the x scale is checked. For example, scale 3 becomes 2, then 1.5, then 1.0; at
            // 1.0 it is below 1.5, so the hit is reported.
            if (transform.localScale.x >= 1.5 && canDownscale)   // enough leeway to downsize
            {
                float newScale = transform.localScale.x; // for uniform scaling
                newScale -= transform.localScale.x > 2.0f ? 1.0f : 0.5f;
                transform.localScale = new Vector3(newScale, newScale, newScale);
                // Each retry recurses at the smaller scale, so roadHit is set only if the smallest
                // allowed size still overlaps.
                if (CollidesWithRoad(ref roadHit))
                {
                    return true;
                }
                return false;
            }
            else
            {
                roadHit = roadCollisions[0];
                return true;
            }
        }
        return false;
    }

    public Vector3 ClosestRoadPoint()
    {
        return Player.PlayerPathCreator.path.GetClosestPointOnPath(transform.position); // this is not quite accurate enough, but is much faster
    }

    private void FindPillars()
    {
        // The search is cached once it succeeds; a building with no Pillar children searches again
        // on every call.
        if (pillars.Length == 0)
        {
            pillars = GetComponentsInChildren<Pillar>(true);
        }
    }

    public void PerformPillarCollisionCheck()
    {
        FindPillars();
        foreach (Pillar pillar in pillars)
        {
            // Each pillar stays active only while it does not overlap the road.
            if (pillar.CollidesWithRoad())
            {
                pillar.gameObject.SetActive(false);
            }
            else
            {
                pillar.gameObject.SetActive(true);
            }
        }
    }
}
