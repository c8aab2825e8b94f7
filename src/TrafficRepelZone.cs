/*
 * While traffic rigidbodies stay inside this trigger, pushes them sideways along the moving
 * object's right axis, with the force scaled by their mass. When the moving object is in an edge
 * lane the push points toward the inner lanes; otherwise the vehicle is pushed toward whichever
 * side of the zone it is on.
 */
using UnityEngine;

public class TrafficRepelZone : MonoBehaviour
{
    private const float BASE_TRAFFIC_MASS = 300.0f;

    /// <summary>
    /// The object that moves to which forces are applied along the path.
    /// </summary>
    public Transform ourMovingObject;
    public float repelForce = 2.0f;

    public int CurrentLane
    {
        // The lane comes from local x; for example, with 3 lanes of width 4, x = -4 gives -1 + 2 =
        // lane 1.
        get { return Mathf.RoundToInt(ourMovingObject.localPosition.x / IncrementalRoadMesh.LaneWidth + (IncrementalRoadMesh.Lanes + 1) / 2.0f); }
    }

    private void Start()
    {
        // Dividing once at start by the squared fixed unscaled timestep turns a configured 2 with
        // a 0.02 s step into 5000.
        repelForce /= Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody != null && other.attachedRigidbody.tag == "Traffic")
        {
            Vector3 toVehicle = (other.attachedRigidbody.transform.position - transform.position).normalized;
            Vector3 repelDirFinal = toVehicle;

            if (CurrentLane == 1)
                repelDirFinal = ourMovingObject.transform.right;
            else if (CurrentLane == IncrementalRoadMesh.Lanes)
                repelDirFinal = -ourMovingObject.transform.right;
            else
            {
                // Outside the edge lanes, the sign of the vehicle's offset along this zone's right
                // axis picks the side.
                if (Vector3.Dot(transform.right, toVehicle) > 0.0f)
                    repelDirFinal = ourMovingObject.transform.right;
                else
                    repelDirFinal = -ourMovingObject.transform.right;
            }

            // The force scales with mass over 300, so with AddForce's default mode every vehicle
            // gets the same acceleration; a 600-mass vehicle simply receives twice the force.
            other.attachedRigidbody.AddForce(repelDirFinal * repelForce * (other.attachedRigidbody.mass / BASE_TRAFFIC_MASS));
        }
    }
}
