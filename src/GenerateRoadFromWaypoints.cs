/*
 * Builds the attached path's Bezier curve through the transforms under a waypoint container, open
 * or closed depending on closedLoop.
 */
using UnityEngine;
using PathCreation;

[RequireComponent(typeof(PathCreator))]
public class GenerateRoadFromWaypoints : MonoBehaviour
{
    public bool closedLoop = false;
    public Transform waypointContainer;

    PathCreator creator;

    void Start()
    {
        creator = GetComponent<PathCreator>();
    }

    public void GenerateRoad()
    {
        // Fetched again so GenerateRoad also works when it runs before Start.
        creator = GetComponent<PathCreator>();
        // GetComponentsInChildren also returns the container's own transform, so the container
        // becomes the first point of the path.
        Transform[] waypoints = waypointContainer.GetComponentsInChildren<Transform>();
        if (waypoints.Length == 0)
        {
            return;
        }
        creator.bezierPath = new BezierPath(waypoints, closedLoop, PathSpace.xyz);
    }
}
