/*
 * Moves the spider tank along the path relative to the player and decides when it jumps. Each
 * Update sets the follower's target speed from MoveState and, while cruising, from whether the
 * tank is beyond or inside its optimal range; each FixedUpdate adds a sideways force that either
 * blocks a player close alongside or pulls the tank back toward local x of 0. Jumps are requested
 * through the animation controller, which in turn sets MoveState on this class.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpiderTankMovement : EnemyMovement
{
    public SpiderTankAnimationController tankAnimator;
    public SpiderTankMovementState MoveState { get; set; } = SpiderTankMovementState.Stopped;

    [Header("Movement Variables")]
    public float jumpMaxSpeed = 200f;
    public float jumpAcceleration = 10f;
    public float dyingSpeed = 100f;

    [Header("AI Variables")]
    [Tooltip("How far to lead the player for the purpose of determining alongsidedness.")]
    public float aheadOffset;
    public float optimalRange = 75f;
    public float phase3OptimalRange = 30f;
    const float PLAYER_OUTSIDE_CENTER_DISTANCE = 10f;
    const float RECENTER_THRESHOLD = 1f;
    [Tooltip("Maximum absolute value forwardDistance can have to indicate alongsidedness.")]
    public float maxAlongsidedness = 8f;
    [Tooltip("How long you must be underneath the enemy before it jumps.")]
    public float underneathJumpTimer = 1f;
    [Tooltip("How long outside of underneath you must be before the jump timer resets.")]
    public float jumpTimerReset = 1f;

    const float JUMP_COOLDOWN = 4f;

    /// <summary>
    /// Cached in Start because the Jumping state overwrites follower.accelerationRate; the other
    /// states restore it from here.
    /// </summary>
    float normalAcceleration;
    float currentOptimalRange;
    float timeUnderneath;
    float timeSinceUnderneath;
    float lastJumpAt;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();
        normalAcceleration = follower.accelerationRate;
    }

    protected override void Update()
    {
        base.Update();

        follower.TargetSpeed = GetSpeedTarget();
        // Check if we can jump 
        if (Time.time >= lastJumpAt + JUMP_COOLDOWN)
        {
            // Time alongside accumulates across short gaps; only a gap of jumpTimerReset seconds
            // clears it. Example with defaults: 0.6 s alongside, 0.5 s away, then 0.4 s alongside
            // reaches 1.0 and triggers the jump.
            if (Mathf.Abs(forwardDistance - aheadOffset) <= maxAlongsidedness)
            {
                timeUnderneath += Time.deltaTime;
                timeSinceUnderneath = 0f; 
                if (timeUnderneath >= underneathJumpTimer)
                {
                    timeUnderneath = 0f;
                    timeSinceUnderneath = 0f;
                    tankAnimator.TriggerJump();
                    lastJumpAt = Time.time;
                }
            }
            else if (timeUnderneath > 0f)
            {
                timeSinceUnderneath += Time.deltaTime;
                if(timeSinceUnderneath >= jumpTimerReset)
                {
                    timeSinceUnderneath = 0f;
                    timeUnderneath = 0f;
                }
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        rb.AddForce(GetLateralForceDirection());
    }

    float GetSpeedTarget()
    {
        float flatTarget = Player.Follower.speed; // The flat target is normal speed

        if (MoveState == SpiderTankMovementState.Stopped)
        {
            // Zeroing the current speed as well stops the tank at once rather than letting it
            // decelerate.
            follower.speed = 0f;
            flatTarget = 0f;
        }
        else if(MoveState == SpiderTankMovementState.Jumping)
        {
            flatTarget = jumpMaxSpeed;
            follower.accelerationRate = jumpAcceleration;
        }
        else if(MoveState == SpiderTankMovementState.Dying)
        {
            flatTarget = dyingSpeed;
            follower.accelerationRate = normalAcceleration;
        }
        else if (MoveState == SpiderTankMovementState.Exploded)
        {
            flatTarget = 0f;
            // An exploded tank slows to a halt at half the normal acceleration rate.
            follower.accelerationRate = normalAcceleration / 2f;
        }
        else
        {
            follower.accelerationRate = normalAcceleration;
            currentOptimalRange = tankAnimator.CurrentPhase < 3 ? optimalRange : phase3OptimalRange;
            // Farther than the range it drops to minSpeed and inside it rises to maxSpeed; exactly
            // at the range it keeps the player's speed, clamped into minSpeed..maxSpeed.
            if (forwardDistance > currentOptimalRange)
                flatTarget = minSpeed;
            else if (forwardDistance < currentOptimalRange)
                flatTarget = maxSpeed;
            if (flatTarget > maxSpeed)
                flatTarget = maxSpeed;
            else if (flatTarget < minSpeed)
                flatTarget = minSpeed;
        }
        return flatTarget;
    }

    /// <summary>
    /// Gets normalized direction force to apply to the Rigidbody.
    /// </summary>
    Vector3 GetLateralForceDirection()
    {
        if (MoveState == SpiderTankMovementState.Stopped)
            return Vector3.zero;

        // Check to see if the player might be exploiting the AI's lazy camping
        // to run into it at a 45 degree angle.
        if (Mathf.Abs(forwardDistance - aheadOffset) <= maxAlongsidedness)
        {
            if(rightDistance < 0f && Player.Mover.RoadCenterDistance > PLAYER_OUTSIDE_CENTER_DISTANCE)
            {
                return CalculateLateralForce(1f);
            }
            else if(Player.Mover.RoadCenterDistance < -PLAYER_OUTSIDE_CENTER_DISTANCE)
            {
                return CalculateLateralForce(-1f);
            }
        }

        // Otherwise the tank is pushed back toward local x of 0, with a dead zone of plus or minus
        // RECENTER_THRESHOLD where no force is added.
        if(transform.localPosition.x < -RECENTER_THRESHOLD)
        {
            return CalculateLateralForce(1f);
        }
        else if(transform.localPosition.x > RECENTER_THRESHOLD)
        {
            return CalculateLateralForce(-1f);
        }
        return Vector3.zero;
    }
}
