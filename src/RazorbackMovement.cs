using UnityEngine;

/// <summary>
/// Boss bike movement: speed targets and lateral forces per phase, plus ramming collisions in phase
/// 4.
/// </summary>
public class RazorbackMovement : EnemyMovement
{
    /// <summary>
    /// Strafes turn this far inside the player's maximum side distance.
    /// </summary>
    public const float OUTER_RAIL_MAX = 3.0f;

    [Header("Movement Variables")]
    [Tooltip("Highest lean angle the bike will go to.")]
    public float maximumLean = 4.0f;

    [Tooltip("Leaning will not start until at least this angle.")]
    public float minLeanThreshold = 2.0f;

    [Tooltip("How quickly the bike will lean.")]
    public float leanSpeed = 2.5f;

    [Tooltip("Amount by which lateral movement will lean bike per unity velocity.")]
    public float lateralLeanIntensity = 3.0f;

    [Tooltip("Fraction of speed when bike is recovering from hitting the player.")]
    [Range(0.0f, 1.0f)]
    public float recoveringSpeedAdjustment = 0.75f;

    [Tooltip("How quickly the enemy accelerates to its target.")]
    public float acceleration = 2.0f;

    [Tooltip("How quickly the enemy brakes.")]
    public float deceleration = 0.5f;

    [Tooltip("Speed it moves at while doing the death animation.")]
    public float deathSpeed = 70.0f;

    [Header("Spawn Variables")]
    public float spawnLateralVelocity = 3.0f;
    [Tooltip("How quickly the boss slows lateral speed after clearing the road during spawn")]
    public float spawnLevelOffSpeed = 2.0f;

    [Header("Phase 1 and 2 AI Variables")]
    public float phase1AheadTarget = 8.0f;
    public float phase2AheadTarget = 25.0f;
    public float phase1LateralForceMultiplier = 0.75f;
    public float phase1DirectionChangeFireDelayDist = 11.0f;
    public float phase1DirectionChangeFireDelay = 1.0f;
    public int phase1Loops = 2;
    public float phase2SideAvoidDist = 5.0f;
    public float phase3AheadTarget = 12.0f;
    public float phase3LateralForceMultiplier = 0.5f;
    public BossPhaseController phaseController;
    public RazorbackAnimationController animController;
    public RazorbackFireControl fireControl;

    [Header("Phase 3 AI Variables")]
    public float phase3Duration;

    [Header("Phase 4 AI Variables")]
    [Tooltip("Maximum absolute value forwardDistance can have to indicate alongsidedness.")]
    public float maxAlongsidedness = 2.0f;
    [Tooltip("Minimum absolute value rightDistance can have to indicate we are clear of the player.")]
    public float sideClearance = 4.0f;
    [Tooltip("How far to lead the player for the purpose of determining alongsidedness.")]
    public float aheadOffset = 2.5f;
    [Tooltip("The closest the bike will get to the player without side clearance.")]
    public float tailgateDistance = 8.0f;
    public float ramDamage = 10.0f;
    public float rammingSpeed = 2.5f;
    public float rammingRecoil = 3.0f;

    public bool StrafingRight { get; private set; }

    private float lateralMoveDirection;
    private float spawnMoveDirection;
    private float startSpeed;
    private Vector3 targetPos;
    private float distToTarget;
    private float targetOrientation;
    private float maxOutside;
    private float prevCenterDist;
    private int phaseOneStrafeLoops;
    private float phaseOneStrafeStartPosition;
    private bool ignoreFirstPass;
    private float phaseThreeElapsed;

    #region MonoBehav

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();

        startSpeed = follower.speed;
        // Example: a max side distance of 12 gives strafe limits of plus or minus 9.
        maxOutside = Player.MaxSideDistance - OUTER_RAIL_MAX;
    }

    protected override void Update()
    {
        base.Update();
        // A speed target is set every frame, including spawn and death phases.
        follower.TargetSpeed = GetSpeedTarget();

        // Allow leaning only during phase 4
        if (this.phaseController.CurrentPhase == 4)
        {
            Quaternion currentTilt = Quaternion.identity;

            // Transform the global inverse velocity into the bike's local space.
            Vector3 relativeVelocity = transform.InverseTransformDirection(rb.velocity);
            // Find the facing to be facing the velocity
            float leanAngle = follower.Rotation - (relativeVelocity.x * lateralLeanIntensity);

            // Angles below minLeanThreshold snap upright and large ones are clamped; with
            // maximumLean 4, a 6 degree lean becomes 4.
            if (Mathf.Abs(leanAngle) >= minLeanThreshold)
            {
                if (leanAngle > maximumLean)
                {
                    leanAngle = maximumLean;
                }
                else if (leanAngle < -maximumLean)
                {
                    leanAngle = -maximumLean;
                }
                currentTilt = Quaternion.Euler(0, 0, leanAngle);
            }
            else
            {
                currentTilt = Quaternion.Euler(0, 0, 0);
            }

            // Lerp the rotation to that point.
            transform.localRotation = Quaternion.Lerp(transform.localRotation, currentTilt, Time.fixedDeltaTime * leanSpeed);
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        rb.AddForce(GetLateralForceDirection());
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Resets the loop count and records where the strafe started, clamped inside the outer rails.
    /// </summary>
    public void StartPhaseOne()
    {
        this.isGrounded = true;
        this.phaseOneStrafeLoops = 0;
        this.phaseOneStrafeStartPosition = this.RoadCenterDistance;
        this.prevCenterDist = RoadCenterDistance;
        this.ignoreFirstPass = false;
        // Starting beyond a rail clamps to that rail, and the first crossing is ignored since it
        // is only the trip back inside.
        if (phaseOneStrafeStartPosition > maxOutside)
        {
            this.phaseOneStrafeStartPosition = maxOutside;
            this.ignoreFirstPass = true;
        }
        else if (phaseOneStrafeStartPosition < -maxOutside)
        {
            this.phaseOneStrafeStartPosition = -maxOutside;
            this.ignoreFirstPass = true;
        }
        // Starting left of center strafes right first, and vice versa.
        this.StrafingRight = this.phaseOneStrafeStartPosition < 0f;
    }

    public void StartPhaseThree()
    {
        this.StrafingRight = RoadCenterDistance < 0.0f;
        this.phaseThreeElapsed = 0.0f;
    }

    // This function will set a target speed depending on what we need to do in this phase.
    private float GetSpeedTarget()
    {
        // Ramming animations keep the current follower speed instead of a target.
        float targetSpeed = follower.speed;
        // If we need to override the below logic using an animation, just early out
        if (animController.rammingState == RammingState.Left || animController.rammingState == RammingState.Right
            || animController.rammingState == RammingState.LeftRecoil || animController.rammingState == RammingState.RightRecoil)
        {
            return targetSpeed;
        }

        // This is the movement for Phases 1-3.
        if (this.phaseController.CurrentPhase > 0 && this.phaseController.CurrentPhase < 4)
        {
            // So go to the target of where we want to be relative to the Player's position
            float protoAheadTarget = phase1AheadTarget;
            if (this.phaseController.CurrentPhase == 2)
            {
                protoAheadTarget = phase2AheadTarget;
            }
            else if (this.phaseController.CurrentPhase == 3)
            {
                protoAheadTarget = phase3AheadTarget;
            }
            // Target point is ahead of the player by a per-phase distance: 8, 25 or 12 by default.
            this.targetPos = Player.Bike.transform.position + (transform.forward * protoAheadTarget);
            this.distToTarget = (transform.position - this.targetPos).magnitude;
            // A positive dot means the bike and the player are on the same side of the target, so
            // the bike is behind it and speeds up.
            this.targetOrientation = Vector3.Dot(transform.position - this.targetPos, Player.Bike.transform.position - this.targetPos);
            // If the player is more ahead behind the target, catch up a bit. Otherwise  fall behind.
            if (this.targetOrientation > 0f)
            {
                // Speed offset grows with distance; 4 units behind at acceleration 2 means player
                // speed plus 8.
                targetSpeed = Player.Follower.speed + (this.distToTarget * acceleration);
            }
            else
            {
                targetSpeed = Player.Follower.speed - (this.distToTarget * deceleration);
            }
        }
        // Phase 4's Movement
        else if (this.phaseController.CurrentPhase == 4)
        {
            // There is a large enough horizontal gap between us and the player where the enemy is either parallel with player or ahead of them
            if (Mathf.Abs(this.rightDistance) >= this.sideClearance)
            {
                // When clear to the side, the speed offset is the whole distance to the player,
                // falling back if ahead past aheadOffset and closing in otherwise.
                float protoAheadTarget = PlayerToEnemy.magnitude;
                if (this.forwardDistance > this.aheadOffset)
                {
                    targetSpeed = Player.Follower.speed - protoAheadTarget;
                }
                else
                {
                    targetSpeed = Player.Follower.speed + protoAheadTarget;
                } 
            }
            // We are not clear on the player's sides
            else
            {
                // Spacing the tailgate distance behind the player.
                if (this.forwardDistance > 0f)
                {
                    this.targetPos = Player.Bike.transform.position + (transform.forward * this.tailgateDistance);
                    this.distToTarget = (transform.position - this.targetPos).magnitude;
                    this.targetOrientation = Vector3.Dot(transform.position - this.targetPos, Player.Bike.transform.position - this.targetPos);
                    // If the player is more ahead behind the target, catch up a bit. Otherwise  fall behind.
                    if (this.targetOrientation > 0f)
                    {
                        targetSpeed = Player.Follower.speed + (this.distToTarget * acceleration);
                    }
                    else
                    {
                        targetSpeed = Player.Follower.speed - (this.distToTarget * deceleration);
                    }
                }
                else
                {
                    // Behind the player, the target sits tailgateDistance back; both branches use
                    // acceleration, not deceleration.
                    this.targetPos = Player.Bike.transform.position - (transform.forward * this.tailgateDistance);
                    this.distToTarget = (transform.position - this.targetPos).magnitude;
                    this.targetOrientation = Vector3.Dot(transform.position - this.targetPos, Player.Bike.transform.position - this.targetPos);
                    // If sommehow we fell behind target, catch up faster. Otherwise let player catch up via braking.
                    if (this.targetOrientation > 0f)
                    {
                        targetSpeed = Player.Follower.speed - (this.distToTarget * acceleration);
                    }
                    else
                    {
                        targetSpeed = Player.Follower.speed + (this.distToTarget * acceleration);
                    }
                }
            }
        }
        // Timeline Phases that command the boss to stop
        else if (this.phaseController.CurrentPhase < 0)
        {
            // Slow down
            return this.deathSpeed;
        }
        // Spawn in Timeline Phase
        else
        {
            // Maintain speed
            return this.maxSpeed;
        }

        // Limit the speed to a boss range, either slower or faster than the player.
        if (targetSpeed > this.maxSpeed)
        {
            targetSpeed = this.maxSpeed;
        }
        else if (targetSpeed < this.minSpeed)
        {
            targetSpeed = this.minSpeed;
        }

        // If we are recovering from a hit, reduce the speed
        if (animController.rammingState == RammingState.Recovering)
        {
            // The recovering reduction applies after clamping, so it can drop below minSpeed.
            targetSpeed *= this.recoveringSpeedAdjustment;
        }

        return targetSpeed;
    }

    private Vector3 GetLateralForceDirection()
    {
        // Phases 1 and 3 require sinple right-left strafes
        if (this.phaseController.CurrentPhase == 1)
        {
            if (StrafingRight)
            {
                // There was a problem with recognizing the strafe corner triggers properly
                if (this.RoadCenterDistance > this.maxOutside)
                {
                    StrafingRight = false;
                }
                // Delay firing as a corner approaches
                if (this.RoadCenterDistance > this.phase1DirectionChangeFireDelayDist)
                {
                    fireControl.ImposeFireDelay(phase1DirectionChangeFireDelay);
                }
                // Monitor strafe passes
                if (prevCenterDist < phaseOneStrafeStartPosition && RoadCenterDistance >= phaseOneStrafeStartPosition)
                {
                    LogStrafePass();
                }
            }
            else
            {
                // There was a problem with recognizing the strafe corner triggers properly
                if (this.RoadCenterDistance < -this.maxOutside)
                {
                    StrafingRight = true;
                }
                // Delay firing as a corner approaches
                if (this.RoadCenterDistance < -this.phase1DirectionChangeFireDelayDist)
                {
                    fireControl.ImposeFireDelay(phase1DirectionChangeFireDelay);
                }
                // Monitor strafe passes
                if (prevCenterDist > phaseOneStrafeStartPosition && RoadCenterDistance <= phaseOneStrafeStartPosition)
                {
                    LogStrafePass();
                }
            }
            // Must be stored after the pass checks so the next step can detect the crossing.
            prevCenterDist = RoadCenterDistance;
            this.lateralMoveDirection = (StrafingRight ? 1.0f : -1.0f) * this.phase1LateralForceMultiplier;
        }
        // Phase 2's movement will avoid the player
        else if (this.phaseController.CurrentPhase == 2)
        {
            // Don't allow wall-hugging
            // There was a problem with recognizing the strafe corner triggers properly
            if (this.RoadCenterDistance > this.maxOutside)
            {
                this.lateralMoveDirection = -1.0f;
            }
            else if (this.RoadCenterDistance < -this.maxOutside)
            {
                this.lateralMoveDirection = 1.0f;
            }
            // Avoid the player
            else if (Mathf.Abs(this.rightDistance) < this.phase2SideAvoidDist)
            {
                this.lateralMoveDirection = this.rightDistance > 0f ? 1.0f : -1.0f;
            }
            else if (Mathf.Abs(this.rightDistance) > this.phase2SideAvoidDist)
            {
                this.lateralMoveDirection = this.rightDistance > 0f ? -1.0f : 1.0f;
            }
            else
            {
                this.lateralMoveDirection = 0.0f;
            }
        }
        // Phase 3 has a timed strafe
        else if (this.phaseController.CurrentPhase == 3)
        {
            // There was a problem with recognizing the strafe corner triggers properly
            if (StrafingRight && this.RoadCenterDistance > this.maxOutside)
            {
                StrafingRight = false;
            }
            else if (!StrafingRight && this.RoadCenterDistance < -this.maxOutside)
            {
                StrafingRight = true;
            }
            lateralMoveDirection = (StrafingRight ? 1.0f : -1.0f) * this.phase3LateralForceMultiplier;
            // After a certain amount of time, return to phase 1
            this.phaseThreeElapsed += Time.fixedDeltaTime;
            if (this.phaseThreeElapsed >= this.phase3Duration)
            {
                this.phaseController.EnterPhase(1);
            }
        }
        // The animations will mostly dictate how the bike moves laterally in phase 4, but we want to stop controlling the bike
        // When we need to be recovering from a ram
        else if (this.phaseController.CurrentPhase == 4)
        {
            switch (animController.rammingState)
            {
                case (RammingState.Right):
                    // Ramming states use rammingSpeed and rammingRecoil as force multipliers in
                    // place of the usual unit direction.
                    this.lateralMoveDirection = rammingSpeed;
                    break;
                case (RammingState.RightRecoil):
                    this.lateralMoveDirection = rammingRecoil;
                    break;
                case (RammingState.Left):
                    this.lateralMoveDirection = -rammingSpeed;
                    break;
                case (RammingState.LeftRecoil):
                    this.lateralMoveDirection = -rammingRecoil;
                    break;
                case (RammingState.Recovering):
                    this.lateralMoveDirection = 0.0f;
                    break;
                // Our normal AI logic is here
                default:
                    // Only start the player tracking if the bike's z is close to the player's at this point
                    if (Mathf.Abs(this.forwardDistance - this.aheadOffset) > this.maxAlongsidedness)
                    {
                        // We have already spaced
                        if (Mathf.Abs(this.rightDistance) >= this.sideClearance)
                        {
                            this.lateralMoveDirection = 0.0f;
                        }
                        // We have reached the street-vertical line that the player is on
                        else if (Mathf.Abs(Player.RoadCenterDistance) > 3.0f)
                        {
                            // Nudge toward the other side
                            if (Player.RoadCenterDistance < 0.0f)
                            {
                                this.lateralMoveDirection = 1.0f;
                            }
                            else
                            {
                                this.lateralMoveDirection = -1.0f;
                            }
                        }
                        // Randomize the movement
                        else if (this.lateralMoveDirection == 0.0f)
                        {
                            if (Random.Range(-1.0f, 1.0f) < 0.0f)
                            {
                                this.lateralMoveDirection = -1.0f;
                            }
                            else
                            {
                                this.lateralMoveDirection = 1.0f;
                            }
                        }
                    }
                    else
                    {
                        // Rams only when the local z is below 2; the side is the one toward the
                        // player.
                        if (transform.localPosition.z < 2.0f)
                        {
                            if (this.rightDistance < 0.0f)
                            {
                                animController.BikeAnimator.SetTrigger("ram_right");
                            }
                            else
                            {
                                animController.BikeAnimator.SetTrigger("ram_left");
                            }
                        }
                    }
                    break;
            }
        }
        // Randomize the spawns a bit
        else if (this.spawnMoveDirection == 0.0f && UnityEngine.Mathf.Abs(this.RoadCenterDistance) > Player.MaxSideDistance)
        {
            // Just target in off the side of the road
            this.spawnMoveDirection = this.RoadCenterDistance > 0f ? -this.spawnLateralVelocity : this.spawnLateralVelocity;
            this.lateralMoveDirection = this.spawnMoveDirection;
        }
        else if (this.spawnMoveDirection > 0f && this.RoadCenterDistance > -Player.MaxSideDistance)
        {
            // Once off the side of the screen, slow down as if you were coming in to full screen view
            this.lateralMoveDirection = UnityEngine.Mathf.Lerp(this.lateralMoveDirection, 1f, Time.fixedDeltaTime * this.spawnLevelOffSpeed);
        }
        else if (this.spawnMoveDirection < 0f && this.RoadCenterDistance < Player.MaxSideDistance)
        {
            this.lateralMoveDirection = UnityEngine.Mathf.Lerp(this.lateralMoveDirection, -1f, Time.fixedDeltaTime * this.spawnLevelOffSpeed);
        }

        return CalculateLateralForce(this.lateralMoveDirection, 0.0f); 
    }

    // This function is called when the bike is crossing the outer rail in phase 1.
    // This is used to count loops, which after a certain amount of loops, controls when we move onto
    // the next phase.
    private void LogStrafePass()
    {
        // Don't count the distance it takes to get to a boss outer rail as a pass
        if (ignoreFirstPass)
        {
            ignoreFirstPass = false;
            return;
        }
        this.phaseOneStrafeLoops++;
        if (this.phaseOneStrafeLoops >= this.phase1Loops)
        {
            this.phaseController.EnterPhase(2);
        }
    }

    #endregion

    #region Collision

    private void OnCollisionEnter(Collision collision)
    {
        // Detect collisions between our enemy and anything else while showing hitstop
        if (animController != null && this.phaseController.CurrentPhase == 4)
        {
            // Damage only applies while actively ramming, not during recoil or recovery.
            if (collision.gameObject.tag == "Player")
            {
                // Verify the bike is going somewhat in the path of the player.
                if (animController.rammingState == RammingState.Right
                    || animController.rammingState == RammingState.Left)
                {
                    Vector3 collisionPoint = transform.position - Player.Bike.transform.position;
                    Player.Collision.DamagingHit(this.ramDamage, collisionPoint, false);
                }
            }

            // No recoil if we hit road or one of these triggers
            if (collision.gameObject.tag != "RoadChunk")
            {
                // Cause bounces
                if (animController.rammingState == RammingState.Right)
                {
                    animController.BikeAnimator.SetTrigger("ram_right_hit");
                    animController.rammingState = RammingState.LeftRecoil;
                }
                else if (animController.rammingState == RammingState.Left)
                {
                    animController.BikeAnimator.SetTrigger("ram_left_hit");
                    animController.rammingState = RammingState.RightRecoil;
                }
            }
        }

    }

    #endregion

} // class
