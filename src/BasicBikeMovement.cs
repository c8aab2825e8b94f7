/*
 * Controls an enemy bike that paces the player and side-swipes into them. Each frame, Update times
 * how long the player aims at the bike, sets the path follower's target speed from GetSpeedTarget,
 * and leans the model. FixedUpdate pushes the rigidbody sideways in the direction
 * GetLateralForceDirection picks. Both read the ramming state held on the child
 * EnemyBikeAnimationController, and OnCollisionEnter writes that state back when a ram lands, so
 * the animator and this script share it. Start must find the animation controller before Update or
 * FixedUpdate use it.
 */
using UnityEngine;

public class BasicBikeMovement : EnemyMovement
{
    /// <summary>
    /// Road distance covered per unit of lateral move direction while spawn-turning. For example, a
    /// bike 5 units beyond the player's side limit gets a direction of 5 / 2.5 = 2.
    /// </summary>
    public const float SPAWN_DIST_AT_VEL_1 = 2.5f;
    
    [Header("Movement Variables"),
     Tooltip("Highest lean angle the bike will go to.")]
    public float maximumLean = 14f;
    [Tooltip("Leaning will not start until at least this angle.")]
    public float minLeanThreshold = 5f;
    [Tooltip("How quickly the bike will lean.")]
    public float leanSpeed = 2.5f;
    [Tooltip("Amount by which lateral movement will lean bike per unity velocity.")]
    public float lateralLeanIntensity = 3f;
    [Range(0f, 1f),
     Tooltip("Fraction of speed when bike is recovering from hitting the player.")]
    public float recoveringSpeedAdjustment = .75f;
    public float fallSpeed = 1f;
    
    [Header("AI Variables"),
     Tooltip("Maximum absolute value forwardDistance can have to indicate alongsidedness.")]
    public float maxAlongsidedness = 2f;
    [Tooltip("Minimum absolute value rightDistance can have to indicate we are clear of the player.")]
    public float sideClearance = 2f;
    [Tooltip("How far to lead the player for the purpose of determining alongsidedness.")]
    public float aheadOffset = 2.5f;
    [Tooltip("The closest the bike will get to the player without side clearance.")]
    public float tailgateDistance = 5f;
    [Tooltip("A higher value will cause the bike to ease into matching player speed more gradually."),]
    public float nearTargetEasing = 5f; // Factor which determines how slowly bike approaches player when not alongside.
    
    public float ramDamage = 10f;
    
    [Tooltip("How much more quickly the bike moves laterally while side swiping.")]
    public float ramMoveMultiplier = 1.5f;
    
    [Tooltip("How quickly the bike adjusts to player movement.")]
    public float reactionSpeed = 2.5f;
    
    /// <summary>
    /// Seconds the reticle has stayed on the bike. It is cleared only when an avoid trigger fires
    /// or after aimAwayClearAfter seconds of looking away, so brief glances off the bike do not
    /// restart it.
    /// </summary>
    private float aimedAtTime;
    [Header("Aim Avoid Variables")]
    public float timeForAvoid = 0.25f; // Time the player has to hold the reticle on the enemy for it to try and avoid
    public float aimAwayClearAfter = 0.5f; // Time the player has to get the reticle away from the enemy for it to not try and avoid
    private float aimedAwayTime;

    /// <summary>
    /// Signed sideways push fed to CalculateLateralForce. It persists between physics steps so the
    /// Lerp calls below ease it instead of snapping it.
    /// </summary>
    private float lateralMoveDirection;
    /// <summary>
    /// Direction computed once at the start of a spawn turn and reused until the turn ends.
    /// </summary>
    private float spawnMoveDirection;
    
    private EnemyBikeAnimationController animController;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        animController = GetComponentInChildren<EnemyBikeAnimationController>();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // Once the spawn or decouple animation has finished, the bike is marked grounded again.
        if (!animController.IsSpawning && !isGrounded)
        {
            isGrounded = true;
        }
        
        // Holding aim for timeForAvoid (0.25 s by default) while idle fires a ram trigger chosen
        // by the sign of rightDistance: positive gives ram_right, otherwise ram_left. The timer
        // then resets, so another full hold is needed to trigger again.
        if (BeingAimedAt)
        {
            aimedAtTime += Time.deltaTime;
            aimedAwayTime = 0f;

            if (aimedAtTime >= timeForAvoid && animController.rammingState == RammingState.Idling)
            {
                aimedAtTime = 0f;

                if (rightDistance > 0f)
                {
                    animController.BikeAnimator.SetTrigger("ram_right");
                }
                else
                {
                    animController.BikeAnimator.SetTrigger("ram_left");
                }
            }
        }
        else
        {
            // Aimed-at time is kept until the reticle has been away for aimAwayClearAfter seconds
            // in a row. Aiming back before that resets only the away timer.
            aimedAwayTime += Time.deltaTime;

            if (aimedAwayTime >= aimAwayClearAfter)
            {
                aimedAtTime = 0f;
                aimedAwayTime = 0f;
            }
        }
        
        follower.TargetSpeed = GetSpeedTarget();

        Quaternion myRotation = Quaternion.identity;
        Vector3 localVelocity = transform.InverseTransformDirection(rb.velocity);
        // The lean combines the follower's rotation with local sideways velocity of the opposite
        // sign. For example, rotation 10 and local x velocity -2 with intensity 3 give 16, which
        // is clamped to maximumLean 14. A result of 4 is under minLeanThreshold, so the bike stays
        // upright.
        float lean = follower.Rotation - localVelocity.x * lateralLeanIntensity;

        if (Mathf.Abs(lean) >= minLeanThreshold)
        {
            if (lean > maximumLean)
            {
                lean = maximumLean;
            }
            else if (lean < -maximumLean)
            {
                lean = -maximumLean;
            }

            myRotation = Quaternion.Euler(0f, 0f, lean);
        }
        else
        {
            myRotation = Quaternion.Euler(0f, 0f, 0f);
        }

        // Eases toward the target lean rather than snapping to it; leanSpeed scales how much of
        // the gap closes each frame.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, myRotation, Time.fixedDeltaTime * leanSpeed);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        
        // The lateral force is applied here so it is added once per physics step.
        rb.AddForce(GetLateralForceDirection());
    }
    
    /// <summary>
    /// Returns the speed the path follower should aim for. A spawning bike runs at maxSpeed, and an
    /// active ram or recoil keeps the current follower speed. Otherwise the target is the player's
    /// speed offset by a distance, clamped to minSpeed..maxSpeed, and scaled down while recovering.
    /// </summary>
    private float GetSpeedTarget()
    {
        var speedTarget = follower.speed;
        bool sidesClear = Mathf.Abs(rightDistance) >= sideClearance;

        if (animController.IsSpawning)
        {
            return maxSpeed;
        }

        if (animController.rammingState == RammingState.Left
            || animController.rammingState == RammingState.Right
            || animController.rammingState == RammingState.LeftRecoil
            || animController.rammingState == RammingState.RightRecoil)
        {
            return speedTarget;
        }
        
        // With enough side clearance, the offset is the full distance to the player, so farther
        // bikes change speed more. With player speed 20 and distance 6, a forwardDistance of 4
        // (above aheadOffset 2.5) gives 14, and a forwardDistance of 1 gives 26, both before
        // clamping.
        if (sidesClear)
        {
            // Speed up or slow down to move past or fall behind
            float distanceFromTargetSpeed = PlayerToEnemy.magnitude;
                
            if (forwardDistance > aheadOffset)
            {
                speedTarget = Player.Follower.speed - distanceFromTargetSpeed;
            }
            else
            {
                speedTarget = Player.Follower.speed + distanceFromTargetSpeed;
            }
        }
        // AI thinks it's alongside player (roughly in a car's front quarter panel) but rightDistance is < sideClearance so we tailgate
        else if (forwardDistance > 0f)
        {
            // The anchor sits tailgateDistance along the bike's forward from the player, and the
            // dot test tells which side of the anchor the bike is on relative to the player. On
            // the player's side the full distance is added; on the far side only the distance
            // divided by nearTargetEasing is subtracted, for example 10 / 5 = 2 below player
            // speed.
            var offsetTailgateAnchor = Player.Bike.transform.position + transform.forward * tailgateDistance;
            float distanceToTailgate = (transform.position - offsetTailgateAnchor).magnitude;
                
            // Figure out whether bike is ahead or behind its tailgate anchor on the path
            if (Vector3.Dot(transform.position - offsetTailgateAnchor, Player.Bike.transform.position - offsetTailgateAnchor) > 0f)
            {
                speedTarget = Player.Follower.speed + distanceToTailgate;
            }
            else
            {
                speedTarget = Player.Follower.speed - distanceToTailgate / nearTargetEasing;
            }
        }
        else
        {
            // Mirrors the branch above, with the anchor behind the player and the signs of both
            // speed offsets swapped.
            var offsetTailgateAnchor = Player.Bike.transform.position - transform.forward * tailgateDistance;
            float distanceToTailgate = (transform.position - offsetTailgateAnchor).magnitude;
                
            // AI thinks it's alongside player (roughly in a car's rear quarter panel) but rightDistance is < sideClearance so we tailgate
            if (Vector3.Dot(transform.position - offsetTailgateAnchor, Player.Bike.transform.position - offsetTailgateAnchor) > 0f)
            {
                speedTarget = Player.Follower.speed - distanceToTailgate;
            }
            else
            {
                speedTarget = Player.Follower.speed + distanceToTailgate / nearTargetEasing;
            }
        }

        // Clamps to minSpeed..maxSpeed. The recovery factor is applied afterwards, so with the
        // default 0.75 a recovering bike can target 0.75 × minSpeed.
        speedTarget = speedTarget > maxSpeed ? maxSpeed : speedTarget < minSpeed ? minSpeed : speedTarget;

        if (animController.rammingState == RammingState.Recovering)
        {
            speedTarget *= recoveringSpeedAdjustment;
        }

        return speedTarget;
    }

    /// <summary>
    /// Picks lateralMoveDirection from the spawn state or the ramming state, adds downward force
    /// while falling during a spawn, and returns the vector from CalculateLateralForce.
    /// </summary>
    private Vector3 GetLateralForceDirection()
    {
        float yForce = 0f;

        if (animController.IsSpawning)
        {
            // The spawn direction is cleared outside a spawn turn and computed only on the first
            // step of a turn, while lateralMoveDirection is still 0, so it stays fixed for the
            // rest of the turn.
            if (!animController.SpawnTurning)
            {
                spawnMoveDirection = 0f;
            }
            else if (lateralMoveDirection == 0f)
            {
                if (RoadCenterDistance != 0f)
                {
                    // Only the part of the bike's offset beyond Player.MaxSideDistance counts, and
                    // the sign points back toward the road center. RoadCenterDistance 6 with a
                    // side limit of 3.5 gives 2.5 / 2.5 = 1, negated to -1. A bike at 0 or inside
                    // the limit keeps direction 0.
                    var distanceToTurnPastPlayer = Mathf.Abs(RoadCenterDistance) - Player.MaxSideDistance;

                    if (distanceToTurnPastPlayer > 0f)
                    {
                        spawnMoveDirection = (distanceToTurnPastPlayer / SPAWN_DIST_AT_VEL_1) * (RoadCenterDistance > 0f ? -1 : 1);
                    }
                }
            }

            lateralMoveDirection = spawnMoveDirection;
        }
        else
        {
            switch (animController.rammingState)
            {
                // Rams push at ramMoveMultiplier toward their own side, and recoil states push 1.5
                // times as hard in their own direction (2.25 by default). A right ram that hits
                // becomes LeftRecoil, so the bike is pushed back the other way.
                case RammingState.Right:
                    lateralMoveDirection = ramMoveMultiplier;
                    
                    break;
                case RammingState.RightRecoil:
                    lateralMoveDirection = ramMoveMultiplier * 1.5f;
                    
                    break;
                case RammingState.Left:
                    lateralMoveDirection = -ramMoveMultiplier;
                    
                    break;
                case RammingState.LeftRecoil:
                    lateralMoveDirection = -ramMoveMultiplier * 1.5f;
                    
                    break;
                case RammingState.Idling:
                    // "Not alongside" means forwardDistance is more than maxAlongsidedness away
                    // from aheadOffset; with the defaults 2.5 and 2, that is below 0.5 or above
                    // 4.5.
                    if (Mathf.Abs(forwardDistance - aheadOffset) > maxAlongsidedness)
                    {
                        // Ok we're not alongside the player for sure so we should try to move toward being in front of them
                        if (Mathf.Abs(rightDistance) >= sideClearance)
                        {
                            // The Lerp factor is fixedDeltaTime × reactionSpeed, for example 0.02
                            // × 2.5 = 0.05, so each physics step closes 5% of the gap.
                            lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 0f, Time.fixedDeltaTime * reactionSpeed);
                        }
                        else if (Mathf.Abs(Player.RoadCenterDistance) > CENTRAL_PASSING_DEADZONE)
                        {
                            if (Player.RoadCenterDistance < 0)
                            {
                                lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 1f, Time.fixedDeltaTime * reactionSpeed);
                            }
                            else
                            {
                                lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, -1f, Time.fixedDeltaTime * reactionSpeed);
                            }
                        }
                        else
                        {
                            // When the player is near center, a zero direction gets a tiny random
                            // sign, and the bike then keeps committing to whichever side that sign
                            // picked.
                            if (lateralMoveDirection == 0f)
                            {
                                lateralMoveDirection = Random.Range(-Time.fixedDeltaTime, Time.fixedDeltaTime);
                            }

                            if (lateralMoveDirection < 0f)
                            {
                                lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, -1f, Time.fixedDeltaTime * reactionSpeed);
                            }
                            else
                            {
                                lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 1f, Time.fixedDeltaTime * reactionSpeed);
                            }
                        }
                    }
                    else if (transform.localPosition.z < 2f && transform.localPosition.z > -2f)
                    {
                        // AI thinks it could be alongside player and will be right alongside roughly right about now. Start side swiping.
                        if (rightDistance < 0f)
                        {
                            animController.BikeAnimator.SetTrigger("ram_right");
                        }
                        else
                        {
                            animController.BikeAnimator.SetTrigger("ram_left");
                        }

                        animController.rammingState = RammingState.Idling;
                    }
                    
                    break;
                // Strafing and Recovering states add no sideways push.
                default:
                    lateralMoveDirection = 0f;
                    
                    break;
            }
        }

        // While falling during a spawn, the bike is pushed down at fallSpeed. A 3-unit ray cast
        // from 2 units above the bike reaches 1 unit below it, and a hit whose tag contains
        // RoadChunk ends the fall.
        if (animController.Falling && !isGrounded)
        {
            yForce = -fallSpeed;

            if (Physics.RaycastNonAlloc(transform.position + transform.up * 2f, -transform.up, roadHit, 3f, roadLayer, QueryTriggerInteraction.Ignore) > 0)
            {
                if (roadHit[0].collider.gameObject.tag.Contains("RoadChunk"))
                {
                    animController.Falling = false;
                    isGrounded = true;
                }
            }
        }
        
        return CalculateLateralForce(lateralMoveDirection, yForce);
    }
    
    /// <summary>
    /// animController stays null until Start runs, so collisions before that are ignored.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (animController != null)
        {
            // The player takes ramDamage only during an active Left or Right ram, with the force
            // pointing from the player toward the bike.
            if (collision.gameObject.tag == "Player")
            {
                if (animController.rammingState == RammingState.Right
                    || animController.rammingState == RammingState.Left)
                {
                    var force = transform.position - Player.Bike.transform.position;
                    Player.Collision.DamagingHit(ramDamage, force);
                }
            }

            // Any contact other than a road chunk, including the player, turns an active ram into
            // the opposite recoil, which GetLateralForceDirection uses to push the bike back.
            // Recoil states are left unchanged here, so later contacts during the recoil deal no
            // damage.
            if (collision.gameObject.tag != "RoadChunk")
            {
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
}
