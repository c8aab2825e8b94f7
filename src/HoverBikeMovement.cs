using UnityEngine;

/// <summary>
/// Drives a hover bike that either flies to a random point ahead of the player or rides on the road
/// alongside, and leans into its sideways motion.
/// </summary>
public class HoverBikeMovement : EnemyMovement
{
    const float AERIAL_FIRE_X_OFFSET = -.5f;

    public bool Dying { get; set; }

    [Header("Leaning Variables")]
    [Tooltip("Highest lean angle the bike will go to.")]
    public float maximumLean = 14f;
    [Tooltip("Leaning will not start until at least this angle.")]
    public float minLeanThreshold = 5f;
    [Tooltip("How quickly the bike will lean.")] 
    public float leanSpeed = 2.5f;
    [Tooltip("Amount by which lateral movement will lean bike per unity velocity.")]
    public float lateralLeanIntensity = 3f;

    [Header("Flying Variables")]
    [Tooltip("Lowest above the road the drone will get.")]
    public float minHeight = 15f;
    [Tooltip("Highest above the road the drone will get.")]
    public float maxHeight = 20f;
    [Tooltip("The furthest towards the edge of the road the drone will go.")]
    public float furthestOutside = 10f;
    [Tooltip("Closest in front of the player.")]
    public float closestIn = 30f;
    [Tooltip("Farthest the drone will stay out in front of the player.")]
    public float farthestOut = 40f;
    [Tooltip("How long you must be aiming at the drone before it tries to move out of the way.")]
    public float aimReactTime = 0.25f;
    [Tooltip("How long you must be aiming away from the drone before it resets the aimed at timer.")]
    public float aimResetTime = 0.25f;
    [Tooltip("How quickly the drone reacts to movement changes.")] 
    public float reactSpeed = 1f;
    [Tooltip("Magnitude slower that the bike moves laterally while doing an air strafe.")]
    public float aerialStrafeLateralDampening = 0.5f;

    [Header("Grounded Variables")]
    // X < 0 means we are left of player, X > 0 means we are right of player
    // Y < 0 means we are behind player, Y > 0 means we are ahead of player
    //        Y
    //        |
    //        |
    // X -----+------ X
    //        |
    //        |
    //        Y
    [Tooltip("Maximum absolute value forwardDistance can have to indicate alongsidedness.")]
    public float maxAlongsidedness = 2f;
    [Tooltip("Minimum absolute value rightDistance can have to indicate we are clear of the player.")]
    public float sideClearance = 2f;
    [Tooltip("How far to lead the player for the purpose of determining alongsidedness.")]
    public float aheadOffset = 2.5f;
    [Tooltip("How far ahead of the player the bike tries to stay.")]
    public float leadDistance = 20f;
    [Tooltip("The closest the bike will get to the player without side clearance.")]
    public float tailgateDistance = 8f;
    [Tooltip("A higher value will cause the bike to ease into matching player speed more gradually.")]
    public float nearTargetEasing = 5f;
    [Tooltip("How far away from directly in fron the bike tries to avoid.")]
    public float lateralAvoidMin = 2f;
    [Tooltip("How far towards directly in fron the bike tries to stay.")]
    public float lateralAvoidMax = 4f;
    [Tooltip("How far away from the outside edge the bike attempts to stay.")]
    public float edgeAvoidDistance = 2.5f;

    HoverBikeAnimationController animController;
    public Vector2 flyingStrafeIntervalRange;
    public Vector2 groundedStrafeIntervalRange;

    float currentAimedAtTime = 0;
    float currentAimedAwayTime = 0;
    
    Vector3 relativeMoveTarget = Vector3.zero;
    float nextStrafe = 0;

    protected override void OnEnable()
    {
        base.OnEnable();

        // The first strafe comes 9 seconds earlier than a normal flying interval, so with a range
        // of 10 to 15 it can fire 1 to 6 seconds after enabling, or at once if the interval is
        // under 9.
        nextStrafe = Time.time + Random.Range(flyingStrafeIntervalRange.x, flyingStrafeIntervalRange.y) - 9;
    }

    protected override void Start()
    {
        base.Start();

        animController = GetComponentInChildren<HoverBikeAnimationController>();

        SetNewMoveTarget();
    }

    protected override void Update()
    {
        base.Update();

        // Aim dodging only applies while flying and not mid strafe; grounded bikes ignore being
        // aimed at.
        if (BeingAimedAt && !animController.Grounded && !animController.IsStrafing)
        {
            currentAimedAtTime += Time.deltaTime;
            currentAimedAwayTime = 0;

            if (currentAimedAtTime >= aimReactTime)
            {
                currentAimedAtTime = 0;

                SetNewMoveTarget();
            }

            // BeingAimedAt is cleared every frame, so the aimer must call AimedAtCheck each frame
            // for the timer to keep building.
            BeingAimedAt = false;
        }
        else if (currentAimedAtTime > 0)
        {
            currentAimedAwayTime += Time.deltaTime;

            if (currentAimedAwayTime >= aimResetTime)
            {
                currentAimedAtTime = 0;
                currentAimedAwayTime = 0;
            }
        }

        if (Time.time >= nextStrafe)
        {
            animController.StartStrafe();

            float delay;
            // The interval is chosen by the current mode, so a bike that switches mode keeps the
            // old delay until its next strafe.
            if (animController.Grounded)
            {
                delay = Random.Range(groundedStrafeIntervalRange.x, groundedStrafeIntervalRange.y);
            }
            else
            {
                delay = Random.Range(flyingStrafeIntervalRange.x, flyingStrafeIntervalRange.y);
            }
            nextStrafe = Time.time + delay;
        }

        follower.TargetSpeed = GetSpeedTarget();

        Quaternion leanRotation = Quaternion.identity;
        Vector3 relativeVelocity = transform.InverseTransformDirection(rb.velocity);

        // Lean combines the path's own roll with sideways velocity, e.g. rotation 0 and 2 units of
        // rightward velocity at intensity 3 gives -6 degrees, past the 5 degree threshold.
        float eulerZ = follower.Rotation - (relativeVelocity.x * lateralLeanIntensity);
        // Below the threshold the bike eases back to upright instead of leaning slightly.
        if (Mathf.Abs(eulerZ) >= minLeanThreshold)
        {
            // clamp at max
            if (eulerZ > maximumLean)
            {
                eulerZ = maximumLean;
            }
            else if (eulerZ < -maximumLean)
            {
                eulerZ = -maximumLean;
            }
            leanRotation = Quaternion.Euler(0, 0, eulerZ);
        }
        else
        {
            leanRotation = Quaternion.Euler(0, 0, 0);
        }

        // This runs in Update but uses the fixed step, so lean speed does not scale with frame
        // time.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, leanRotation, Time.fixedDeltaTime * leanSpeed);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        rb.AddForce(GetLateralForceDirection());
    }

    /// <summary>
    /// Only a true value is stored; clearing is left to Update so several callers in one frame
    /// cannot undo each other.
    /// </summary>
    public void AimedAtCheck(bool aimedAt)
    {
        if (aimedAt)
        {
            BeingAimedAt = aimedAt;
        }
    }

    /// <summary>
    /// Picks the path speed the follower aims for, always clamped to minSpeed through maxSpeed.
    /// </summary>
    float GetSpeedTarget()
    {
        float target = follower.speed;

        // A dying bike bolts forward at full speed rather than holding position.
        if (Dying)
        {
            return maxSpeed;
        }
        else if (!animController.Grounded)
        {
            // When flying, speed is offset by distance from the target depth, e.g. 5 units short
            // of target at reactSpeed 1 means player speed plus 5.
            float moveTargetZDist = forwardDistance - relativeMoveTarget.z;
            target = Player.Follower.speed - moveTargetZDist * reactSpeed;
        }
        else
        {
            bool clearOfPlayer = Mathf.Abs(rightDistance) >= sideClearance;

            if (forwardDistance > leadDistance)
            {
                // we are too far ahead, need to back off
                target = Player.Follower.speed - ((forwardDistance - leadDistance) / nearTargetEasing);
            }
            else if (forwardDistance > 0 || clearOfPlayer)
            {
                // we are near but not alongside the player, or really clear of the player's side so we don't need to concern ourselves with tailgating
                target = maxSpeed;
            }
            else if (forwardDistance > -tailgateDistance)
            {
                // we are only a little ahead of the player, we shouldn't be going any faster
                // tailgate distance is a positive value, so we must offset
                target = Player.Follower.speed + forwardDistance;
            }
            else
            {
                // we are too far behind the player, need to overtake
                target = Player.Follower.speed - ((forwardDistance + tailgateDistance) / nearTargetEasing);
            }
        }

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

    /// <summary>
    /// Returns the sideways and vertical push for this physics step; x and y are kept within -1 to
    /// 1 before CalculateLateralForce scales them.
    /// </summary>
    Vector3 GetLateralForceDirection()
    {
        float yDif = relativeMoveTarget.y - transform.localPosition.y;
        float xDif = relativeMoveTarget.x - transform.localPosition.x;
        if (animController.IsStrafing)
        {
            if (!animController.Grounded)
            {
                // While strafing in the air the bike steers toward the player's lane, offset half
                // a unit left, at reduced lateral strength.
                xDif = Mathf.Clamp(-rightDistance + AERIAL_FIRE_X_OFFSET, -1f, 1f) * aerialStrafeLateralDampening;
            }
            else
            {
                xDif = 0f;
                // A grounded strafe stops sideways motion and pulls the bike down to road height.
                yDif = Mathf.Clamp(-transform.localPosition.y, -1f, 1f);
            }
        }
        else
        {
            if (!animController.Grounded)
            {
                xDif = Mathf.Clamp(xDif, -1f, 1f);
                yDif = Mathf.Clamp(yDif, -1f, 1f);
            }
            else
            {
                // Edge avoidance takes priority over all alongside logic so the bike never leaves
                // the road.
                if (RoadCenterDistance > Player.MaxSideDistance - edgeAvoidDistance)
                {
                    // on right side, move far left
                    xDif = Mathf.Lerp(xDif, -1f, Time.fixedDeltaTime * reactSpeed);
                    yDif = Mathf.Clamp(yDif, -1f, 1f);
                }
                else if (RoadCenterDistance < -(Player.MaxSideDistance - edgeAvoidDistance))
                {
                    // on left side, move far right
                    xDif = Mathf.Lerp(xDif, 1f, Time.fixedDeltaTime * reactSpeed);
                    yDif = Mathf.Clamp(yDif, -1f, 1f);
                }
                else
                {
                    yDif = Mathf.Clamp(-transform.localPosition.y, -1f, 1f);
                    // Alongside means forward distance within maxAlongsidedness of aheadOffset,
                    // e.g. 0.5 to 4.5 with defaults 2.5 and 2.
                    if (Mathf.Abs(forwardDistance - aheadOffset) > maxAlongsidedness)
                    {
                        if (forwardDistance > 0)
                        {
                            if (RoadCenterDistance > Player.MaxSideDistance - edgeAvoidDistance)
                            {
                                // on right side, move far left
                                xDif = Mathf.Lerp(xDif, -1f, Time.fixedDeltaTime * reactSpeed);
                            }
                            else if (RoadCenterDistance < -(Player.MaxSideDistance - edgeAvoidDistance))
                            {
                                // on left side, move far right
                                xDif = Mathf.Lerp(xDif, 1f, Time.fixedDeltaTime * reactSpeed);
                            }
                            else if (Mathf.Abs(rightDistance) < lateralAvoidMin)
                            {
                                // we are directly ahead of player, get out of the way
                                xDif = Mathf.Lerp(xDif, rightDistance > 0 ? 1f : -1f, Time.fixedDeltaTime * reactSpeed);
                            }
                            else if (Mathf.Abs(rightDistance) > lateralAvoidMax)
                            {
                                // we are too far out of the way, come back
                                xDif = Mathf.Lerp(xDif, rightDistance > 0 ? -1f : 1f, Time.fixedDeltaTime * reactSpeed);
                            }
                            else
                            {
                                // we are alongside, but close enough to directly ahead, wobbling back and forth is ok
                                xDif = Mathf.Lerp(xDif, 0f, Time.fixedDeltaTime * reactSpeed);
                            }
                        }
                        else
                        {
                            if (Mathf.Abs(rightDistance) >= sideClearance)
                            {
                                // we are clear of the player, but not alongside, we should move towards a center position
                                xDif = Mathf.Lerp(xDif, 0f, Time.fixedDeltaTime * reactSpeed);
                            }
                            else if (Mathf.Abs(Player.RoadCenterDistance) > CENTRAL_PASSING_DEADZONE)
                            {
                                // we don't necessarily need to wobble, but be certain to move out of the way
                                if (Player.RoadCenterDistance < 0)
                                {
                                    // we are left of center, move right
                                    xDif = Mathf.Lerp(xDif, 1f, Time.fixedDeltaTime * reactSpeed);
                                }
                                else
                                {
                                    // we are right of center, move left
                                    xDif = Mathf.Lerp(xDif, -1f, Time.fixedDeltaTime * reactSpeed);
                                }
                            }
                            else
                            {
                                // we don't necessarily need to wobble, but if xDif is not currently 0 then make sure we get out of the way fully
                                if (xDif == 0)
                                {
                                    // A random side is chosen only when xDif is exactly zero; any
                                    // existing drift picks the side to clear to.
                                    if (Random.Range(-1f, 1f) < 0)
                                    {
                                        xDif = Mathf.Lerp(xDif, -1f, Time.fixedDeltaTime * reactSpeed);
                                    }
                                    else
                                    {
                                        xDif = Mathf.Lerp(xDif, 1f, Time.fixedDeltaTime * reactSpeed);
                                    }
                                }
                                else
                                {
                                    xDif = xDif > 0 ? 1f : -1f;
                                }
                            }
                        }
                    }
                    else
                    {
                        // we are alongside the player enough, no need to move laterally
                        xDif = Mathf.Lerp(xDif, 0f, Time.fixedDeltaTime * reactSpeed);
                    }
                }
            }
        }

        // The animator sees the final lateral input, so banking matches the push actually applied.
        animController.Turning(xDif);

        return CalculateLateralForce(xDif, yDif);
    }

    /// <summary>
    /// Chooses a fresh random flying target relative to the player, within the width, height and
    /// depth ranges.
    /// </summary>
    void SetNewMoveTarget()
    {
        relativeMoveTarget = new Vector3(Random.Range(-furthestOutside, furthestOutside), 
                                        Random.Range(minHeight, maxHeight), 
                                        Random.Range(closestIn, farthestOut));
    }
}
