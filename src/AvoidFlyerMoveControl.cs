/*
 * Places a flyer at random points in a box ahead of the player and asks for a new point once the
 * player has kept aiming at it for aimReactTime. Points are drawn independently of the flyer's
 * current spot. Short glances away, under aimResetTime, keep the aim time already built up.
 */
using UnityEngine;

public class AvoidFlyerMoveControl : FlyerMovementControl {
    [Tooltip("Lowest above the road the drone will get.")] 
    public float minHeight = 5f;
    [Tooltip("Highest above the road the drone will get.")]
    public float maxHeight = 20f;
    [Tooltip("The furthest towards the edge of the road the drone will go.")]
    public float furthestOutside = 14f;
    [Tooltip("Closest in front of the player.")]
    public float closestIn = 30f;
    [Tooltip("Farthest the drone will stay out in front of the player.")]
    public float farthestOut = 60f;
    [Tooltip("How long you must be aiming at the drone before it tries to move out of the way.")]
    public float aimReactTime = 0.25f;
    [Tooltip("How long you must be aiming away from the drone before it resets the aimed at timer.")]
    public float aimResetTime = 0.25f;

    /// <summary>
    /// Builds up while aimed at; reset to zero when a move triggers or when the player has looked
    /// away long enough.
    /// </summary>
    private float currentAimedAtTime;
    private float currentAimedAwayTime;

    //check aiming and set a new target if the player has aimed long enough
    public override bool NeedsNextMoveTarget(FlyerDroneMovement mover) {
        // Time.deltaTime is added on each call, so the timers only measure seconds if this is
        // called once per frame.
        if(mover.BeingAimedAt) {
            currentAimedAtTime += Time.deltaTime;
            currentAimedAwayTime = 0f;
            if(currentAimedAtTime >= aimReactTime) {
                currentAimedAtTime = 0f;
                return true;
            }
        }
        else if(currentAimedAtTime > 0f) {
            currentAimedAwayTime += Time.deltaTime;
            if(currentAimedAwayTime >= aimResetTime) {
                currentAimedAtTime = 0f;
                currentAimedAwayTime = 0f;
            }
        }

        return false;
    }

    public override Vector3 DetermineNextTargetPoint(FlyerDroneMovement mover) {
        return DetermineFirstTargetPoint();
    }

    public override Vector3 DetermineFirstTargetPoint() {
        // With the defaults, x is in [-14, 14], y in [5, 20] and z in [30, 60].
        return new Vector3(Random.Range(-furthestOutside, furthestOutside), Random.Range(minHeight, maxHeight), Random.Range(closestIn, farthestOut));
    }

    public override float GetSpeedTarget(float targetForwardDistance) {
        return base.GetSpeedTarget(targetForwardDistance);
    }
}
