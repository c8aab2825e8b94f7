/*
 * Measures its box lazily, just as Building does, and reports whether that box overlaps the road
 * layers. Building hides the pillar while this check returns true.
 */
using UnityEngine;

public class Pillar : MonoBehaviour
{
    private LayerMask collisionLayers = 8192;
    private Vector3 extents;
    private Vector3 center;
    private bool initialized;
    private Collider[] roadCollisions;

    private void Awake()
    {
        if (!initialized)
        {
            Init();
        }
    }

    public float PillarHeight
    {
        get {
            if (!initialized)
            {
                Init();
            }
            // Twice the unscaled half height times the local y scale.
            return extents.y * 2.0f * transform.localScale.y;
        }
    }

    public bool CollidesWithRoad()
    {
        if (!initialized)
        {
            Init();
        }
        Vector3 scaledExtents = new Vector3(extents.x * transform.localScale.x, extents.y * transform.localScale.y, extents.z * transform.localScale.z);
        // The center offset is added as is, with no scaling or rotation. Trigger colliders are
        // ignored.
        return Physics.OverlapBoxNonAlloc(transform.position + center, scaledExtents, roadCollisions,
            transform.rotation, collisionLayers, QueryTriggerInteraction.Ignore) > 0;
    }

    private void Init()
    {
        // The buffer is created here, so CollidesWithRoad must run Init before it queries.
        roadCollisions = new Collider[1];
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider)
        {
            extents = new Vector3(boxCollider.size.x / 2.0f, boxCollider.size.y / 2.0f, boxCollider.size.z / 2.0f);
            center = boxCollider.center;
        }
        else
        {
            Bounds boxBounds = GetComponent<Collider>().bounds;
            extents = new Vector3(boxBounds.extents.x / transform.localScale.x, boxBounds.extents.y / transform.localScale.y, boxBounds.extents.z / transform.localScale.z);
            center = boxBounds.center - transform.localPosition;
        }
        initialized = true;
    }
}
