/*
 * Steers the boss relative to the player. Each Update sets relativeMoveTarget and
 * follower.TargetSpeed from the current animation pattern. FixedUpdate pushes the rigidbody
 * sideways and vertically towards the target's x and y. Forward placement comes only from speed,
 * via GetSpeedTarget comparing forwardDistance with the target's z. In Evade the boss picks random
 * spots in a box and moves off after being aimed at. In Slash and Finale the pivot turns to face
 * the player's bike.
 */
using UnityEngine;

public class DreadnaughtMovement : EnemyMovement {
    /// <summary>
    /// In degrees, as returned by Vector3.Angle.
    /// </summary>
    private const float FACING_THRESHOLD = 2.5f;
    public BossPhaseController phaseController;
    public DreadnaughtAnimationController animController;

    [Header("Look Variables")]
    public Transform pivotPoint;
    public float lookAtSpeed = 15f;

    [Header("Avoid Mode Variables")]
    [Tooltip("Lowest above the road the drone will get.")] 
    public float minHeight = 15f;
    [Tooltip("Highest above the road the drone will get.")]
    public float maxHeight = 20f;
    [Tooltip("The furthest towards the edge of the road the drone will go.")]
    public float furthestOutside = 10f;
    [Tooltip("Closest in front of the player.")]
    public float closestIn = 50f;
    [Tooltip("Farthest the drone will stay out in front of the player.")]
    public float farthestOut = 75f;
    public float blockingSpeedAdjustment = 0.5f;
    [Tooltip("How long you must be aiming at the drone before it tries to move out of the way.")]
    public float aimReactTime = 0.25f;
    [Tooltip("How long after changing move target before it checks aiming again.")]
    public float afterMoveCooldown = 1f;
    [Tooltip("How quickly the drone reacts to movement changes.")]
    public float reactSpeed = 2f;
    [Tooltip("What distance from target position merits maximum move force.")]
    public float maxDistanceForce = 10f;
    [Tooltip("How quickly lean animation changes.")] 
    public float leanSpeed = 3f;
    [Tooltip("How long you must be aiming away from the drone before it resets the aimed at timer.")] 
    public float aimResetTime = 0.25f;

    public Vector3 introPosition;

    [Header("Barrage Variables")]
    public Vector3 barragePosition;
    public float barrageAcceleration = 0.2f;
    [Tooltip("A speed dip when barrage starts.")]
    public float barrageDrag = 10f;

    [Header("Wall Carve Variables")]
    [Tooltip("Carve left is the same but with negative X. Carve center has x = 0")]
    public Vector3 carveRightPosition;
    public float doubleCarveHeight = 35f;
    public float carvingLateralSpeed = 2.5f;

    [Header("Ground Stab Variables")]
    public float stabbingLateralSpeed = 0.3f;
    public float doubleStabAirLateralSpeed = 2.5f;
    public float doubleStabGroundLateralSpeed = 0.25f;
    [Tooltip("Outside a certain offset the bike is not between the stabs and thus the behavior changes.")]
    public float doubleStabOutsideThreshold = 5f;
    public float stabbingVerticalSpeed = 1.5f;
    public float stabbingDistanceAhead = 50f;
    public float stabbingFurthestOutside;
    [Tooltip("How long after stab initiates before it will move laterally.")]
    public float stabMoveDelay = 1f;
    public float doubleStabDirectionChangeAvg = 0.5f;
    public float doubleStabDirectionChangeVariability = 0.25f;

    [Header("Finale Variables")]
    public Vector3 finalePosition;

    [Header("Phase 2 Variables")]
    public float introChargeSpeed = -50f;
    public float rushSpeed = 120f;
    public float finisherSpeed = 250f;
    public float rushHeight = 5f;
    public float rushHitDistance = -10f;
    public float brakeHeight = 12f;
    public float shieldTossHeight = 15f;
    public float finisherDamage = 50f;

    /// <summary>
    /// x and y are compared with transform.localPosition when forces are built; z is compared with
    /// forwardDistance for speed.
    /// </summary>
    private Vector3 relativeMoveTarget = Vector3.zero;
    /// <summary>
    /// Force multipliers, reset to 1 every Update and overridden by the stab and carve patterns.
    /// </summary>
    private float currentLateralAdjustment = 1f;
    private float currentVerticalAdjustment = 1f;
    private float currentAimedAtTime;
    private float currentAimedAwayTime;
    private float rightLean;
    private float upLean;
    private float nextAimCanStart;
    private float stabMoveStartsAt;
    /// <summary>
    /// Captured in Start and restored each Update, so the slower barrage acceleration lasts only
    /// while Barrage plays.
    /// </summary>
    private float normalAccel;
    /// <summary>
    /// Latched once the pivot is within FACING_THRESHOLD; cleared whenever the pattern leaves Slash
    /// and Finale.
    /// </summary>
    private bool facingPlayer;
    private float nextStabDirectionChange;
    private bool doubleStabLeft;

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void Start () {
        base.Start();
        normalAccel = follower.accelerationRate;
        SetEvadeMoveTarget();
    }

    protected override void Update () {
        base.Update();

        // FixedUpdate still pushes towards introPosition here, without the stab scaling, which
        // needs phase above 0.
        if(phaseController.CurrentPhase < 1) { //on track right before bike gets control (acts as a start point before intro music)
            relativeMoveTarget = introPosition;
            follower.TargetSpeed = GetSpeedTarget();
            return;
        }

        currentLateralAdjustment = 1f;
        currentVerticalAdjustment = 1f;
        follower.accelerationRate = normalAccel;

        if(animController.CurrentPattern == DreadPattern.Barrage) {
            relativeMoveTarget = barragePosition;
            follower.accelerationRate = barrageAcceleration;
            follower.TargetSpeed = GetSpeedTarget();
        }
        else if(animController.CurrentPattern == DreadPattern.Finale) {
            relativeMoveTarget = finalePosition;
            follower.TargetSpeed = GetSpeedTarget();
        }
        else if(animController.CurrentPattern == DreadPattern.Dead) {
            follower.TargetSpeed = 0f;
        }
        else if(animController.CurrentPattern == DreadPattern.Carve) {
            currentLateralAdjustment = carvingLateralSpeed;

            if(animController.ShieldBroken) {
                // With the shield broken, carve is centred at doubleCarveHeight and keeps the
                // carve distance ahead.
                relativeMoveTarget = new Vector3(0, doubleCarveHeight, carveRightPosition.z);
            }
            else {
                if(animController.GoingLeft) {
                    relativeMoveTarget = new Vector3(-carveRightPosition.x, carveRightPosition.y, carveRightPosition.z);
                }
                else {
                    relativeMoveTarget = carveRightPosition;
                }
            }

            follower.TargetSpeed = GetSpeedTarget();
        }
        else if(animController.CurrentPattern == DreadPattern.Stab) {
            currentVerticalAdjustment = stabbingVerticalSpeed;

            // Default lateral target: the boss's local x minus rightDistance.
            float targetX = transform.localPosition.x - rightDistance;
            if(animController.ShieldBroken) {
                // Before the stab delay ends, it chases targetX at air speed. After it, an outside
                // offset above the threshold keeps the chase. Otherwise it sweeps between the two
                // outer limits, flipping every avg ± variability seconds. Example: 0.5 ± 0.25
                // gives 0.25 to 0.75 s.
                if(Time.time >= stabMoveStartsAt) {
                    if(Mathf.Abs(rightDistance) > doubleStabOutsideThreshold) {
                        currentLateralAdjustment = doubleStabAirLateralSpeed;
                    }
                    else {
                        currentLateralAdjustment = doubleStabGroundLateralSpeed;
                        targetX = doubleStabLeft ? -stabbingFurthestOutside : stabbingFurthestOutside;

                        if(Time.time >= nextStabDirectionChange) {
                            doubleStabLeft = !doubleStabLeft;
                            nextStabDirectionChange = Time.time + doubleStabDirectionChangeAvg + Random.Range(-doubleStabDirectionChangeVariability, doubleStabDirectionChangeVariability);
                        }
                    }
                }
                else {
                    currentLateralAdjustment = doubleStabAirLateralSpeed;
                }
            }
            else {
                // Before the delay or while staggered, it holds the current target x within ±12 at
                // multiplier 1.
                if(Time.time >= stabMoveStartsAt && !animController.Staggered) {
                    currentLateralAdjustment = stabbingLateralSpeed;
                }
                else {
                    targetX = Mathf.Clamp(relativeMoveTarget.x, -12, 12);
                }
            }

            // Every stab target x ends within ±stabbingFurthestOutside.
            if(targetX < -stabbingFurthestOutside) {
                targetX = -stabbingFurthestOutside;
            }
            else if(targetX > stabbingFurthestOutside) {
                targetX = stabbingFurthestOutside;
            }

            relativeMoveTarget = new Vector3(targetX, 0f, stabbingDistanceAhead);
            follower.TargetSpeed = GetSpeedTarget();
        }
        else if(animController.CurrentPattern == DreadPattern.Evade) {
            // Catches targets left by other patterns. Example: after a stab, y is 0, below the
            // default minHeight of 15, so a new evade spot is rolled.
            if(relativeMoveTarget.y < minHeight || relativeMoveTarget.y > maxHeight || 
                    relativeMoveTarget.x < -furthestOutside || relativeMoveTarget.x > furthestOutside || 
                        relativeMoveTarget.z < closestIn || relativeMoveTarget.z > farthestOut) { //safety; shouldn't let it go out of bounds.
                SetEvadeMoveTarget();
            }
            else if(BeingAimedAt && Time.time >= nextAimCanStart) {
                currentAimedAtTime += Time.deltaTime;
                currentAimedAwayTime = 0f;
                if(currentAimedAtTime >= aimReactTime) {
                    nextAimCanStart = Time.time + afterMoveCooldown;
                    SetEvadeMoveTarget();
                }

                BeingAimedAt = false;
            }
            else if(currentAimedAtTime > 0f) {
                currentAimedAwayTime += Time.deltaTime;
                if(currentAimedAwayTime >= aimResetTime) {
                    currentAimedAtTime = 0f;
                    currentAimedAwayTime = 0f;
                }
            }

            follower.TargetSpeed = GetSpeedTarget();
        }
        else if(animController.CurrentPattern == DreadPattern.RushStab) {
            currentVerticalAdjustment = stabbingVerticalSpeed;

            // Only x and y change; the boss keeps its current distance ahead.
            float targetX = transform.localPosition.x - rightDistance;
            if(targetX < -stabbingFurthestOutside) {
                targetX = -stabbingFurthestOutside;
            }
            else if(targetX > stabbingFurthestOutside) {
                targetX = stabbingFurthestOutside;
            }

            relativeMoveTarget = new Vector3(targetX, 0f, relativeMoveTarget.z);
            follower.TargetSpeed = GetSpeedTarget();
        }
        else if(animController.CurrentPattern == DreadPattern.RushSetup) {
            // Target far behind with a fixed speed (negative by default), keeping the current x.
            relativeMoveTarget = new Vector3(transform.localPosition.x, rushHeight, -200f);
            follower.TargetSpeed = introChargeSpeed;
        }
        else if(animController.CurrentPattern == DreadPattern.Rush) {
            float resetTargetX = transform.localPosition.x - rightDistance;
            if(resetTargetX < -stabbingFurthestOutside) {
                resetTargetX = -stabbingFurthestOutside;
            }
            else if(resetTargetX > stabbingFurthestOutside) {
                resetTargetX = stabbingFurthestOutside;
            }

            relativeMoveTarget = new Vector3(resetTargetX, rushHeight, 100f);
            follower.TargetSpeed = rushSpeed;

            // Once forwardDistance passes rushHitDistance (-10 by default), the player is hit
            // towards the bike's back. Switching to Finisher stops this branch, so the hit happens
            // once.
            if(forwardDistance > rushHitDistance) {
                Player.Collision.DamagingHit(finisherDamage, -Player.Bike.transform.forward);
                animController.SetPattern(DreadPattern.Finisher);
            }
        }
        else if(animController.CurrentPattern == DreadPattern.Finisher) {
            relativeMoveTarget = new Vector3(0, rushHeight, 100f);
            follower.TargetSpeed = finisherSpeed;
        }
        else if(animController.CurrentPattern == DreadPattern.Brake) {
            // Heads ahead to farthestOut at finisher speed.
            relativeMoveTarget = new Vector3(0, brakeHeight, farthestOut);
            follower.TargetSpeed = finisherSpeed;
        }
        else if(animController.CurrentPattern == DreadPattern.BrokeShield) {
            relativeMoveTarget = new Vector3(0f, shieldTossHeight, relativeMoveTarget.z);
            follower.TargetSpeed = GetSpeedTarget();
        }

        // Slash has no branch above, so this is where its speed is set. Finale gets the same value
        // again.
        if(animController.CurrentPattern == DreadPattern.Slash || animController.CurrentPattern == DreadPattern.Finale) { //rotate pivot to face player on slash
            if(!facingPlayer) {
                // facingPlayer is set only if the angle falls within the threshold.
                pivotPoint.forward = Vector3.RotateTowards(pivotPoint.forward, Player.Bike.transform.position - pivotPoint.position, Time.deltaTime * lookAtSpeed, 0);
                if(Vector3.Angle(pivotPoint.forward, Player.Bike.transform.position - pivotPoint.position) <= FACING_THRESHOLD) {
                    facingPlayer = true;
                }
            }

            follower.TargetSpeed = GetSpeedTarget();
        }
        else {
            facingPlayer = false;
            // Eases the pivot back to the boss's forward direction between slashes.
            pivotPoint.forward = Vector3.RotateTowards(pivotPoint.forward, transform.forward, Time.deltaTime * lookAtSpeed, 0);
        }
    }

    protected override void FixedUpdate () {
        base.FixedUpdate();
        if(animController.CurrentPattern != DreadPattern.Dead) {
            rb.AddForce(GetLateralForceDirection());
        }
    }

    /// <summary>
    /// Only ever sets the flag; the Evade branch in Update clears it.
    /// </summary>
    public void AimedAtCheck(bool aimedAt) {
        if(aimedAt) {
            BeingAimedAt = aimedAt;
        }
    }

    //delays lateral movement once the stab starts.
    public void StartStab() {
        stabMoveStartsAt = Time.time + stabMoveDelay;
    }

    //adjusts speed when barrage begins
    public void Drag() {
        // Changes current speed directly for an instant dip. The low barrageAcceleration then
        // slows the recovery.
        follower.speed -= barrageDrag;
    }

    private float GetSpeedTarget() {
        // Example: forwardDistance 40, target z 60, not blocking, reactSpeed 2. speedTarget is
        // -20, so the result is player speed + 40, clamped to [minSpeed, maxSpeed]. Blocking
        // halves the correction by default.
        float speedTarget = (forwardDistance - relativeMoveTarget.z) * (animController.Blocking ? blockingSpeedAdjustment : 1f);
        float finalSpeedTarget = Player.Follower.speed - speedTarget * reactSpeed;

        if(finalSpeedTarget > maxSpeed) {
            finalSpeedTarget = maxSpeed;
        }
        else if(finalSpeedTarget < minSpeed) {
            finalSpeedTarget = minSpeed;
        }

        return finalSpeedTarget;
    }

    private Vector3 GetLateralForceDirection() {
        // Both errors are scaled so an error of maxDistanceForce gives full force.
        float finalVerticalDistance = (relativeMoveTarget.y - transform.localPosition.y) / maxDistanceForce;
        float finalLateralDistance = (relativeMoveTarget.x - transform.localPosition.x) / maxDistanceForce;

        // Multiplying by maxDistanceForce undoes the scaling, so in stabs the raw error in units
        // is used. Full force then comes at 1 unit. Example: a 0.5 vertical error gives 0.5
        // instead of 0.05.
        if(phaseController.CurrentPhase > 0) {
            if(animController.CurrentPattern == DreadPattern.Stab || animController.CurrentPattern == DreadPattern.RushStab) {
                finalVerticalDistance *= maxDistanceForce;

                if(animController.CurrentPattern == DreadPattern.Stab) {
                    finalLateralDistance *= maxDistanceForce;
                }
            }
        }

        finalLateralDistance = Mathf.Clamp(finalLateralDistance, -1f, 1f);
        finalVerticalDistance = Mathf.Clamp(finalVerticalDistance, -1f, 1f);

        // Blocking replaces the pattern multipliers rather than stacking with them.
        if(animController.Blocking) {
            finalLateralDistance *= blockingSpeedAdjustment;
            finalVerticalDistance *= blockingSpeedAdjustment;
        }
        else {
            finalLateralDistance *= currentLateralAdjustment;
            finalVerticalDistance *= currentVerticalAdjustment;
        }

        // Lean eases towards the opposite of the lateral push and the same sign as the vertical
        // push.
        rightLean = Mathf.Lerp(rightLean, -finalLateralDistance, Time.fixedDeltaTime * leanSpeed);
        upLean = Mathf.Lerp(upLean, finalVerticalDistance, Time.fixedDeltaTime * leanSpeed);
        animController.MovementLean(rightLean, upLean);

        // CalculateLateralForce, from the base class, turns the two scaled values into the force
        // applied in FixedUpdate.
        return CalculateLateralForce(finalLateralDistance, finalVerticalDistance);
    }

    private void SetEvadeMoveTarget() {
        float outsideX = 0f;
        // Picks x on the opposite side of centre. Example: with furthestOutside 10, x = -4 gives a
        // range of [6, 10] and x = 4 gives [-10, -6]. x = 0 allows the whole width.
        if(relativeMoveTarget.x < 0f) {
            outsideX = Random.Range(furthestOutside + relativeMoveTarget.x, furthestOutside);
        }
        else if(relativeMoveTarget.x > 0) {
            outsideX = Random.Range(-furthestOutside, -furthestOutside + relativeMoveTarget.x);
        }
        else {
            outsideX = Random.Range(-furthestOutside, furthestOutside);
        }

        relativeMoveTarget = new Vector3(outsideX, Random.Range(minHeight, maxHeight), Random.Range(closestIn, farthestOut));
    }
}
