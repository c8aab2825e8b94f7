/*
 * Requests at most one rush zone for a traffic vehicle once it is far enough ahead of the player
 * along the path, and attaches the zone beside the vehicle. Update first tries to place the zone
 * on the side facing a neighbouring vehicle that has no zone of its own; this attempt is
 * rate-limited by nextAdjacentCheck. If that fails, it falls back to the side away from the
 * player, provided the vehicle is laterally far enough away. alreadySpawnedZone latches after a
 * success and is cleared in OnEnable, so a re-enabled vehicle can request again.
 */
using UnityEngine;

public class DynamicRushZoneRequester : MonoBehaviour
{   
    public GameObject vehicle;
    public float rushValue = 5f;
    public bool throttled = true;
    public float adjacencyBonus = 5f;

    const float ADJ_MAX_DIST = 200f;
    const float CLOSE_MAX_DIST = 200f;
    // This should ensure that the initial rush zone has time to really ramp up if a vehicle is close or adjacent.
    const float CLOSE_MIN_DIST = 65f;
    const float MIN_ADJACENT_CHECK_TIME = 1f;
    const float SPAWN_HEIGHT = 0.05f;

    Follower follower;
    TrafficMovement mover;
    bool alreadySpawnedZone;
    float nextAdjacentCheck;

    void OnEnable()
    {
        alreadySpawnedZone = false;
    }

    void Start()
    {
        follower = vehicle.GetComponent<Follower>();
        mover = vehicle.GetComponentInChildren<TrafficMovement>();
    }

    void Update()
    {
        // The vehicle must be at least CLOSE_MIN_DIST ahead of the player, and each helper rejects
        // anything beyond ADJ_MAX_DIST. For example, with the player at 1000, a vehicle at 1070
        // passes here (1070 >= 1065), and the helpers refuse any vehicle past 1200.
        if (!alreadySpawnedZone && follower.DistanceOnPath >= Player.DistanceOnPath + CLOSE_MIN_DIST)
        {
            // Because of short-circuiting, the neighbour search only runs once its timer has
            // elapsed. While waiting, or when the search finds nothing, the far-side placement is
            // tried in the same frame.
            if (Time.time >= nextAdjacentCheck && SpawnZoneBetweenVehicles())
            {
                alreadySpawnedZone = true;
            }
            else
            {
                if (SpawnZoneFarSideCloseToPlayer())
                {
                    alreadySpawnedZone = true;
                }
            }
        }
    }

    bool SpawnZoneFarSideCloseToPlayer()
    {
        // The lateral offset from the player must be at least MinLateralRush in magnitude, on
        // either side.
        if (Mathf.Abs(mover.RightOfPlayerDistance) >= TrafficHandler.MinLateralRush && follower.DistanceOnPath <= Player.DistanceOnPath + ADJ_MAX_DIST)
        {
            RushZone rush = TrafficRush.Instance.RequestRushZone(vehicle);
            if (rush != null)
            {
                rush.fullRushValue = rushValue;
                rush.throttled = throttled;
                rush.gameObject.transform.SetParent(mover.gameObject.transform);
                rush.gameObject.transform.localRotation = Quaternion.identity;
                // A positive value means the vehicle is right of the player, so the zone goes on
                // the vehicle's right side, away from the player, and gets the right bonus.
                if (mover.RightOfPlayerDistance > 0f)
                {
                    // The zone is parented to the mover so it travels with the vehicle, with
                    // rotation reset so its local x is the vehicle's lateral axis. LaneWidth / 2.2
                    // places it just inside half a lane from the vehicle centre; for example, a
                    // lane width of 4 gives about 1.82.
                    rush.gameObject.transform.localPosition = new Vector3(IncrementalRoadMesh.LaneWidth / 2.2f, SPAWN_HEIGHT, 0f);
                    rush.rightAdjacentBonus = adjacencyBonus;
                    rush.leftAdjacentBonus = 0f;
                }
                else
                {
                    rush.gameObject.transform.localPosition = new Vector3((-IncrementalRoadMesh.LaneWidth) / 2.2f, SPAWN_HEIGHT, 0f);
                    rush.rightAdjacentBonus = 0f;
                    rush.leftAdjacentBonus = adjacencyBonus;
                }
                return true;
            }
        }
        return false;
    }

    bool SpawnZoneBetweenVehicles()
    {
        if (follower.DistanceOnPath > Player.DistanceOnPath + ADJ_MAX_DIST)
        {
            return false;
        }
        // The timer is only set after the distance test passes, so attempts made while out of
        // range do not start the one-second wait.
        nextAdjacentCheck = Time.time + MIN_ADJACENT_CHECK_TIME;

        // Lanes are numbered from 1 to Lanes, so a left neighbour is only searched above lane 1
        // and a right neighbour only below the last lane. The search window is
        // vehicleSideCheckLength long and centred on this vehicle; for example, a length of 10 at
        // distance 500 covers 495 to 505.
        if (mover.CurrentLane > 1)
        {
            TrafficInfo leftInfo = TrafficHandler.ClosestActiveVehicle(vehicle, mover.CurrentLane - 1, follower.DistanceOnPath - mover.vehicleSideCheckLength / 2f, follower.DistanceOnPath + mover.vehicleSideCheckLength / 2f, false);
            // A left neighbour that already has a rush zone is skipped, and the search moves on to
            // the right side.
            if (leftInfo != null && !TrafficRush.Instance.FollowerHasRushZone(leftInfo.follower))
            {
                RushZone rush = TrafficRush.Instance.RequestRushZone(vehicle);
                if (rush != null)
                {
                    rush.fullRushValue = rushValue;
                    rush.throttled = throttled;
                    rush.gameObject.transform.SetParent(mover.gameObject.transform);
                    rush.gameObject.transform.localRotation = Quaternion.identity;
                    rush.gameObject.transform.localPosition = new Vector3((-IncrementalRoadMesh.LaneWidth) / 2.2f, SPAWN_HEIGHT, 0f);
                    rush.rightAdjacentBonus = 0f;
                    rush.leftAdjacentBonus = adjacencyBonus;
                    return true;
                }
                // If a left neighbour qualifies but no zone is granted, the method returns false
                // without trying the right side.
                return false;
            }
        }
        // The right side is only reached when there is no qualifying left neighbour.
        if (mover.CurrentLane < IncrementalRoadMesh.Lanes)
        {
            TrafficInfo rightInfo = TrafficHandler.ClosestActiveVehicle(vehicle, mover.CurrentLane + 1, follower.DistanceOnPath - mover.vehicleSideCheckLength / 2f, follower.DistanceOnPath + mover.vehicleSideCheckLength / 2f, false);
            if (rightInfo != null && !TrafficRush.Instance.FollowerHasRushZone(rightInfo.follower))
            {
                RushZone rush = TrafficRush.Instance.RequestRushZone(vehicle);
                if (rush != null)
                {
                    rush.fullRushValue = rushValue;
                    rush.throttled = throttled;
                    rush.gameObject.transform.SetParent(mover.gameObject.transform);
                    rush.gameObject.transform.localRotation = Quaternion.identity;
                    rush.gameObject.transform.localPosition = new Vector3(IncrementalRoadMesh.LaneWidth / 2.2f, SPAWN_HEIGHT, 0f);
                    rush.rightAdjacentBonus = adjacencyBonus;
                    rush.leftAdjacentBonus = 0f;
                    return true;
                }
            }
        }
        return false;
    }
}
