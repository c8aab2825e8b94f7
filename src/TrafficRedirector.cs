/*
 * When a traffic vehicle's rigidbody enters this trigger and the vehicle is settled in its lane,
 * sets its target lane one step over and can flag the change as urgent. Vehicles in an edge lane
 * always move inward. In a middle lane the side is random unless one direction is forced.
 */
using UnityEngine;

/// <summary>
/// A trigger that redirects traffic into another lane.
/// </summary>
public class TrafficRedirector : MonoBehaviour
{
    public bool redirectLeftOnly;
    public bool redirectRightOnly;
    public bool urgent;

    private TrafficMovement mover;

    private void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody != null && other.attachedRigidbody.tag == "Traffic")
        {
            mover = other.attachedRigidbody.gameObject.GetComponent<TrafficMovement>();

            if (mover == null)
                return;
            
            // Vehicles already changing lanes are left alone so they keep their current target.
            if (mover.TargetLane != mover.CurrentLane)
                return;
            
            // Lanes are numbered from 1 to IncrementalRoadMesh.Lanes.
            if (mover.CurrentLane == 1)
                mover.TargetLane = mover.CurrentLane + 1;
            else if (mover.CurrentLane == IncrementalRoadMesh.Lanes)
                mover.TargetLane = mover.CurrentLane - 1;
            else
            {
                bool rightBias = Random.Range(0.0f, 1.0f) < 0.5f;

                // If both flags are set, redirectLeftOnly wins.
                if (redirectLeftOnly)
                    rightBias = false;
                else if (redirectRightOnly)
                    rightBias = true;
                mover.TargetLane = mover.CurrentLane + (rightBias ? 1 : -1);
            }
            
            if (urgent)
                mover.UrgentLaneChange = true;
        }
    }
}
