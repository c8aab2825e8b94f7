/*
 * Keeps a path-following enemy from staying lost off the road. Each frame it checks the mover's
 * local offset against the road width and a fall depth, and times how long the mover stays out of
 * bounds. When the time runs out, it either snaps the enemy back onto the path behind the player
 * or stops it.
 */
using UnityEngine;

public class BackOnTrack : MonoBehaviour
{
    private const float UNDER_THRESHOLD = 2f;

    public Follower follower;
    public Transform mover;
    [Tooltip("How long it must be out of bounds before being repositioned.")]
    public float timeTilReset;
    [Tooltip("How far behind the player to reposition the enemy.")]
    public float resetDistance;

    private float timeOutOfBounds;

    private void Update()
    {
        // Out of bounds means sideways past RoadWidth on either side, or more than 2 units below
        // the path.
        if (Mathf.Abs(mover.localPosition.x) > IncrementalRoadMesh.RoadWidth || mover.localPosition.y < -UNDER_THRESHOLD)
        {
            timeOutOfBounds += Time.deltaTime;
            if (timeOutOfBounds >= timeTilReset)
            {
                if (mover.localPosition.y < -UNDER_THRESHOLD)
                {
                    ResetOnTrack();
                } else
                {
                    follower.TargetSpeed = 0;
                }
            }
            // This check runs on any out-of-bounds frame, with no wait, once the enemy has dropped
            // more than resetDistance behind the player.
            if ((follower.DistanceOnPath < Player.DistanceOnPath - resetDistance))
            {
                ResetOnTrack();
                return;
            }
            
        }
        else
        {
            timeOutOfBounds = 0f;
        }
    }

    private void ResetOnTrack()
    {
        // For example, with resetDistance 50, a player at 120 gives 70, while a player at 30 gives
        // 0 instead of a negative distance.
        follower.SetDistanceOnPath(Player.DistanceOnPath > resetDistance ? Player.DistanceOnPath - resetDistance : 0);
        mover.localPosition = Vector3.zero;
        timeOutOfBounds = 0f;
    }
}
