/*
 * Steers a flying enemy toward a random point held relative to the player's path, chosen inside a
 * box of side offset, height and lead distance. Update sets the follower's target speed from how
 * far the craft is from that point along the path. FixedUpdate pushes it sideways and vertically
 * toward the point. Being aimed at long enough picks a new point and starts a cooldown during
 * which aiming is ignored. BeginDeath stops both: target speed drops to zero at the death
 * deceleration rate, and no lateral force is applied.
 */
using UnityEngine;

public class MantaMoveControl : EnemyMovement
{
    [Tooltip("Lowest above the road the drone will get.")]
    public float minHeight = 25;
    [Tooltip("Highest above the road the drone will get.")]
    public float maxHeight = 40;
    [Tooltip("The furthest towards the edge of the road the drone will go.")]
    public float furthestOutside = 7;
    [Tooltip("Closest in front of the player.")]
    public float closestIn = 50;
    [Tooltip("Farthest the drone will stay out in front of the player.")]
    public float farthestOut = 100;
    [Tooltip("How long you must be aiming at the drone before it tries to move out of the way.")]
    public float aimReactTime = 1f;
    [Tooltip("How long you must be aiming away from the drone before it resets the aimed at timer.")]
    public float aimResetTime = 1f;
    [Tooltip("How long after changing move target before it checks aiming again.")]
    public float afterMoveCooldown = 5f;
    [Tooltip("How quickly the drone reacts to movement changes.")]
    public float reactSpeed = 0.25f;
    [Tooltip("What distance from target position merits maximum move force.")]
    public float maxDistanceForce = 10f;
    public float deathDeceleration = 1f;

    Vector3 relativeMoveTarget = Vector3.zero;
    float currentAimedAtTime = 0;
    float currentAimedAwayTime = 0;
    float nextAimCanStart = 0;
    bool dying = false;

    protected override void Start()
    {
        base.Start();

        SetMoveTarget();
    }

    protected override void Update()
    {
        base.Update();

        if (dying)
        {
            follower.TargetSpeed = 0f;
        }
        else
        {
            // The test is on the target, not the craft's position; SetMoveTarget only produces
            // in-bounds points, so this fires when the bound fields change while running.
            if (relativeMoveTarget.y < minHeight || relativeMoveTarget.y > maxHeight
            || relativeMoveTarget.x < -furthestOutside || relativeMoveTarget.x > furthestOutside
            || relativeMoveTarget.z < closestIn || relativeMoveTarget.z > farthestOut)
            {
                // we've gone outside our move bounds, reorient back into the box
                SetMoveTarget();
            }
            else if (BeingAimedAt && Time.time >= nextAimCanStart)
            {
                // we are being aimed at, react
                currentAimedAtTime += Time.deltaTime;
                currentAimedAwayTime = 0;

                // currentAimedAtTime is not cleared here. During the cooldown the branch below
                // still runs, because it ignores BeingAimedAt, and it clears the timer once
                // aimResetTime has passed.
                if (currentAimedAtTime >= aimReactTime)
                {
                    // cooldown before moving again
                    nextAimCanStart = Time.time + afterMoveCooldown;
                    SetMoveTarget();
                }

                // Clearing the flag each counted frame means the timer only grows while
                // AimedAtCheck keeps reporting true.
                BeingAimedAt = false;
            }
            else if (currentAimedAtTime > 0)
            {
                // we aren't aiming at it, but we need to wait a little before resetting our reactive state
                currentAimedAwayTime += Time.deltaTime;
                if (currentAimedAwayTime >= aimResetTime)
                {
                    currentAimedAtTime = 0;
                    currentAimedAwayTime = 0;
                }
            }

            follower.TargetSpeed = GetSpeedTarget();
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!dying)
        {
            rb.AddForce(GetLateralForceDirection());
        }
    }

    public void AimedAtCheck(bool aimedAt)
    {
        if (aimedAt)
        {
            BeingAimedAt = aimedAt;
        }
    }

    public void BeginDeath()
    {
        // The follower eases toward the zero target speed set in Update at this rate.
        follower.accelerationRate = deathDeceleration;
        dying = true;
    }

    float GetSpeedTarget()
    {
        // Example: forwardDistance 40 and target z 60 give -20, so with reactSpeed 0.25 the target
        // is the player's speed plus 5; being past the point gives a speed below the player's.
        float moveTargetZDist = forwardDistance - relativeMoveTarget.z;

        float target = Player.Follower.speed - (moveTargetZDist * reactSpeed);

        // clamp
        if (target > maxSpeed)
        {
            target = maxSpeed;
        }
        else if (target < minSpeed)
        {
            target = minSpeed;
        }

        return target;
    }

    Vector3 GetLateralForceDirection()
    {
        // Dividing scales the pull: with maxDistanceForce 10, a 5-unit gap gives 0.5, and 15 units
        // gives 1.5, which is clamped to 1.
        float deltaY = (relativeMoveTarget.y - transform.localPosition.y) / maxDistanceForce;
        float deltaX = (relativeMoveTarget.x - transform.localPosition.x) / maxDistanceForce;

        deltaX = Mathf.Clamp(deltaX, -1f, 1f);
        deltaY = Mathf.Clamp(deltaY, -1f, 1f);

        return CalculateLateralForce(deltaX, deltaY);
    }

    void SetMoveTarget()
    {
        float x = 0;
        // The new side offset lands on the opposite side of centre. With furthestOutside 7, an old
        // x of -3 gives a range of 4 to 7, and an old x of 5 gives -7 to -2.
        if (relativeMoveTarget.x < 0)
        {
            x = Random.Range(furthestOutside + relativeMoveTarget.x, furthestOutside);
        }
        else if (relativeMoveTarget.x > 0)
        {
            x = Random.Range(-furthestOutside, -furthestOutside + relativeMoveTarget.x);
        }
        else
        {
            // An old x of exactly zero, as on the first call, allows the full width.
            x = Random.Range(-furthestOutside, furthestOutside);
        }

        relativeMoveTarget = new Vector3(x,
                                         Random.Range(minHeight, maxHeight),
                                         Random.Range(closestIn, farthestOut));
    }
}
