/*
 * Drives a boss that travels alongside the player's path through a goal state machine. Each goal
 * sets relativeMoveTarget, which holds a sideways offset, a height and a desired distance ahead.
 * Update checks when the boss reaches its target, then picks the next goal, fire-control action
 * and animator flag, and spawns splashes when the animated model crosses y = -20. FixedUpdate
 * moves the rigidbody toward the target offset, while follower speed is tuned to hold the forward
 * distance. moveRight and crossedCenter are shared by every transition, and moveRight must be set
 * before CurrentGoal is assigned, because the setter reads it.
 */
using UnityEngine;
using UnityStandardAssets.Utility;
using PathCreation;

public class HammerheadMovement : EnemyMovement
{
    /// <summary>
    /// Distance in units under which a target counts as reached. It is used both for the
    /// sideways-and-height check and for the height-only check that clears the Diving and Rising
    /// animator flags.
    /// </summary>
    const float NEARNESS_THRESHOLD = 2.5f;

    public BossPhaseController phaseController;
    public HammerheadFireControl fireControl;

    public Animator bossAnimator;
    public Transform splashPrefab;
    public Transform deathSplash;
    public TimedObjectDestructor destructor;
    /// <summary>
    /// World position of the animated model on the previous frame, compared with the current one to
    /// detect crossings of y = -20.
    /// </summary>
    Vector3 prevPosition;

    [Header("Move Targets")]
    public float introAhead = 50f;
    public float introForceMultiplier = 1.5f;
    public float sideOfRoadOffset = 40f;
    public float surfacedHeight = 5f;
    public float surfacedAhead = 20f;
    public float submergedHeight = -20f;
    public float submergedAhead = 140f;
    public float flyingHeight = 30f;
    public float flyingAhead = 30f;
    public float timeTilDive = 3f;
    public float diveForceMultiplier = 4f;
    public float riseForceMultiplier = 2f;
    public float phase3LateralSpeed = 30f;
    public float phase3DiveForceMultiplier = 8f;
    public float phase3RiseForceMultiplier = 4f;

    [Header("Death Effects")]
    public float deathSideOffset = 200f;
    public float deathHeight = 75f; 
    public float deathLateralForce = 200f; 
    public float deathDiveLateralForce = 400f;

    /// <summary>
    /// x is the lateral offset, y the height and z the wanted forward distance ahead of the player.
    /// The CurrentGoal setter rewrites it, and Start sets the intro value.
    /// </summary>
    Vector3 relativeMoveTarget = Vector3.zero;
    /// <summary>
    /// Sign of the side offset. Flipping it and then reassigning CurrentGoal sends the boss to the
    /// opposite side of the road.
    /// </summary>
    bool moveRight = false;
    /// <summary>
    /// Set once a centred goal (Under or Over) is reached, so the next arrival at a side goal leads
    /// to Rise or Dive instead of another crossing.
    /// </summary>
    bool crossedCenter = false;
    /// <summary>
    /// In phase 2, PrepareToDive has to be called twice while surfaced: the first call only sets
    /// this flag, the second dives and clears it.
    /// </summary>
    bool lostTurret = false;
    /// <summary>
    /// Seconds spent at the Forward target, compared against timeTilDive.
    /// </summary>
    float currentTimeTilDive = 0f;
    Transform sharkBot;

    HammerheadMoveGoal currentGoal;
    /// <summary>
    /// Assigning a goal immediately rebuilds relativeMoveTarget from moveRight and the tuning
    /// fields, while goals not handled here keep the previous target. Example: with moveRight false
    /// and the default fields, Surface gives (-40, 5, 20) and Under gives (0, -20, 140).
    /// </summary>
    public HammerheadMoveGoal CurrentGoal
    {
        get
        {
            return currentGoal;
        }
        set
        {
            currentGoal = value;
            if (currentGoal == HammerheadMoveGoal.Under)
            {
                relativeMoveTarget = new Vector3(0, submergedHeight, submergedAhead);
            }
            else if (currentGoal == HammerheadMoveGoal.Surface)
            {
                relativeMoveTarget = new Vector3(moveRight ? sideOfRoadOffset : -sideOfRoadOffset, surfacedHeight, surfacedAhead);
            }
            else if (currentGoal == HammerheadMoveGoal.Lower)
            {
                relativeMoveTarget = new Vector3(moveRight ? sideOfRoadOffset : -sideOfRoadOffset, submergedHeight, submergedAhead);
            }
            else if (currentGoal == HammerheadMoveGoal.Forward)
            {
                relativeMoveTarget = new Vector3(moveRight ? sideOfRoadOffset : -sideOfRoadOffset, surfacedHeight, submergedAhead);
            }
            else if (currentGoal == HammerheadMoveGoal.Upper)
            {
                relativeMoveTarget = new Vector3(moveRight ? sideOfRoadOffset : -sideOfRoadOffset, flyingHeight, flyingAhead);
            }
            else if (currentGoal == HammerheadMoveGoal.Over)
            {
                relativeMoveTarget = new Vector3(0, flyingHeight, flyingAhead);
            }
            else if(currentGoal == HammerheadMoveGoal.DeathUp)
            {
                relativeMoveTarget = new Vector3(moveRight ? deathSideOffset : -deathSideOffset, deathHeight, submergedAhead);
            }
            else if (currentGoal == HammerheadMoveGoal.DeathDown)
            {
                // DeathDown also raises the lateral force and rescales normalizedLateralForce by
                // the squared fixed step. With a 0.02 s step that is 400 / 0.0004 = 1,000,000.
                lateralForce = deathDiveLateralForce;
                normalizedLateralForce = lateralForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
                relativeMoveTarget = new Vector3(moveRight ? deathSideOffset : -deathSideOffset, -deathHeight, submergedAhead);
            }
        }
    }

    void Awake()
    {
        // Splash detection tracks this animated model's world height, not the root transform's.
        sharkBot = bossAnimator.transform;
    }

    protected override void Start()
    {
        base.Start();
        // Intro target: the side offset at height 0, introAhead units ahead. CurrentGoal is not
        // assigned here; Startup later switches it to Surface.
        relativeMoveTarget = new Vector3(moveRight ? sideOfRoadOffset : -sideOfRoadOffset, 0, introAhead);
    }

    protected override void Update() 
    {
        base.Update();

        // Reach checks ignore z by comparing only lateral offset and height. Example: local (-39,
        // 4) against target (-40, 5) gives a distance of about 1.41, under 2.5, so it counts as
        // reached.
        Vector3 worldPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, forwardDistance);
        Vector3 worldTarget = new Vector3(relativeMoveTarget.x, relativeMoveTarget.y, 0);
        Vector3 groundWorldPosition = new Vector3(worldPosition.x, worldPosition.y, 0);

        // The boss holds at the Forward target for timeTilDive seconds before diving. The timer is
        // not reset if it drifts away; it is only cleared inside Dive.
        if (CurrentGoal == HammerheadMoveGoal.Forward)
        {
            if ((worldTarget - groundWorldPosition).magnitude < NEARNESS_THRESHOLD)
            {
                currentTimeTilDive += Time.deltaTime;
                if (currentTimeTilDive >= timeTilDive)
                {
                    Dive();
                }
            }
        }
        else if (CurrentGoal == HammerheadMoveGoal.Lower)
        {
            // Lower is only acted on in phases above 0. After a crossing the boss rises; otherwise
            // it flips side and heads for the centred Under target.
            if (phaseController.CurrentPhase > 0 && (worldTarget - groundWorldPosition).magnitude < NEARNESS_THRESHOLD)
            {
                if (crossedCenter)
                {
                    Rise();
                }
                else
                {
                    moveRight = !moveRight;
                    CurrentGoal = HammerheadMoveGoal.Under;
                }
            }
            // Diving is cleared once the height is within the threshold of the target height,
            // whether or not the lateral target has been reached.
            if (bossAnimator.GetBool("Diving"))
            {
                if (Mathf.Abs(relativeMoveTarget.y - worldPosition.y) < NEARNESS_THRESHOLD)
                {
                    bossAnimator.SetBool("Diving", false);
                }
            }
        }
        else if (CurrentGoal == HammerheadMoveGoal.Under)
        {
            // In phases above 1 the boss stays centred and retries HarpoonLaunch every frame until
            // it returns true. Above phase 2 it also switches side about half the time. Lower
            // phases go straight on to Lower.
            if ((worldTarget - groundWorldPosition).magnitude < NEARNESS_THRESHOLD)
            {
                crossedCenter = true;
                if (phaseController.CurrentPhase > 1)
                {
                    if (fireControl.HarpoonLaunch(phaseController.CurrentPhase > 2))
                    {
                        if (phaseController.CurrentPhase > 2 && Random.Range(0f, 1f) > 0.5f)
                        {
                            moveRight = !moveRight;
                        }
                        CurrentGoal = HammerheadMoveGoal.Lower;
                    }
                }
                else
                {
                    CurrentGoal = HammerheadMoveGoal.Lower;
                }
            }
        }
        else if (CurrentGoal == HammerheadMoveGoal.Upper)
        {
            // On the first arrival at a side, the boss spawns rollers and crosses to the other
            // side through Over. After that crossing it dives.
            if ((worldTarget - groundWorldPosition).magnitude < NEARNESS_THRESHOLD)
            {
                if (crossedCenter)
                {
                    Dive();
                }
                else
                {
                    fireControl.SpawnRollers();
                    moveRight = !moveRight;
                    CurrentGoal = HammerheadMoveGoal.Over;
                }
            }
            if (bossAnimator.GetBool("Rising"))
            {
                if (Mathf.Abs(relativeMoveTarget.y - worldPosition.y) < NEARNESS_THRESHOLD)
                {
                    bossAnimator.SetBool("Rising", false);
                }
            }
        }
        else if (CurrentGoal == HammerheadMoveGoal.Over)
        {
            // Reaching the centre drops the rollers and continues to Upper on the side already
            // flipped before Over.
            if ((worldTarget - groundWorldPosition).magnitude < NEARNESS_THRESHOLD)
            {
                crossedCenter = true;
                fireControl.DropRollers();
                CurrentGoal = HammerheadMoveGoal.Upper;
            }
        }
        else if (CurrentGoal == HammerheadMoveGoal.Surface)
        {
            // Above phase 2 the Surface goal is left at once for Upper through Rise.
            if (phaseController.CurrentPhase > 2)
            {
                Rise();
            }
            if (bossAnimator.GetBool("Rising"))
            {
                if (Mathf.Abs(relativeMoveTarget.y - worldPosition.y) < NEARNESS_THRESHOLD)
                {
                    bossAnimator.SetBool("Rising", false);
                }
            }
        }
        else if (CurrentGoal == HammerheadMoveGoal.DeathDown && prevPosition.y >= -20f && sharkBot.position.y < -20f)
        {
            Instantiate(deathSplash, sharkBot.position, Quaternion.identity);
            destructor.enabled = true;
        }
        
        // A crossing of y = -20 in either direction spawns a splash at the previous x and z on
        // that plane.
        if ((prevPosition.y < -20 && sharkBot.position.y >= -20)||(prevPosition.y >= -20 && sharkBot.position.y <-20))
        {
            Instantiate(splashPrefab, new Vector3(prevPosition.x, -20, prevPosition.z), Quaternion.identity);
        }
        prevPosition = sharkBot.position;

        // Follower speed is refreshed every frame so that forwardDistance closes toward
        // relativeMoveTarget.z.
        follower.TargetSpeed = GetSpeedTarget();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // The returned vector is treated as a velocity: it is scaled by the physics step and
        // applied with MovePosition rather than as a force.
        rb.MovePosition(transform.position + GetLateralForceDirection() * Time.fixedDeltaTime);
    }

    float GetSpeedTarget() 
    {
        // Outside a band of ±1 around the target distance, the minimum or maximum speed is used;
        // inside it, the player's speed is corrected by the gap. Example: player speed 30,
        // forwardDistance 20.5 and target 20 give 29.5.
        if (forwardDistance > relativeMoveTarget.z + 1)
        {
            return minSpeed;
        }
        if (forwardDistance < relativeMoveTarget.z - 1)
        {
            return maxSpeed;
        }

        return Player.Follower.speed - forwardDistance + relativeMoveTarget.z;
    }

    Vector3 GetLateralForceDirection()
    {
        Vector3 forceDirection = Vector3.zero;

        // Each axis error is clamped to -1..1, with small errors kept proportional. Height then
        // uses the rise multiplier when positive and the dive multiplier otherwise. Example:
        // target 5 and local y -20 give +1 × 2 = 2 below phase 3.
        float yDirection = relativeMoveTarget.y - transform.localPosition.y;
        if (Mathf.Abs(yDirection) > 1)
        {
            yDirection = yDirection > 0 ? 1 : -1;
        }
        if (phaseController.CurrentPhase < 3)
        {
            yDirection *= yDirection > 0 ? riseForceMultiplier : diveForceMultiplier;
        }
        else
        {
            yDirection *= yDirection > 0 ? phase3RiseForceMultiplier : phase3DiveForceMultiplier;
        }

        float xDirection = relativeMoveTarget.x - transform.localPosition.x;
        if (Mathf.Abs(xDirection) > 1)
        {
            xDirection = xDirection > 0 ? 1 : -1;
        }
        // Only the Intro goal boosts lateral speed.
        xDirection *= CurrentGoal == HammerheadMoveGoal.Intro ? introForceMultiplier : 1;

        // The axes come from the follower, so the movement stays relative to the path direction.
        forceDirection = follower.transform.right * xDirection;
        forceDirection += follower.transform.up * yDirection;

        forceDirection *= lateralForce;

        // One unit along the follower's forward axis is added against the sign of local z, after
        // the lateralForce scaling, nudging the body back toward the follower's plane.
        if (transform.localPosition.z > 0)
        {
            forceDirection -= follower.transform.forward;
        }
        else
        {
            forceDirection += follower.transform.forward;
        }

        return forceDirection;
    }

    public void Startup()
    {
        CurrentGoal = HammerheadMoveGoal.Surface;
    }
    
    /// <summary>
    /// Acts only while in Surface. Phase 1 dives at once and fires missiles; phase 2 needs
    /// lostTurret to be already set; any other case only sets lostTurret.
    /// </summary>
    public void PrepareToDive()
    {
        if (CurrentGoal == HammerheadMoveGoal.Surface)
        {
            if (phaseController.CurrentPhase == 1 || (phaseController.CurrentPhase == 2 && lostTurret))
            {
                CurrentGoal = HammerheadMoveGoal.Forward;
                fireControl.FireMissiles();
                lostTurret = false;
            }
            else
            {
                lostTurret = true;
            }
        }
    }

    /// <summary>
    /// Raises the lateral speed for phase 3, recomputing normalizedLateralForce the same way the
    /// death goals do.
    /// </summary>
    public void Phase3()
    {
        lateralForce = phase3LateralSpeed; 
        normalizedLateralForce = lateralForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
    }

    /// <summary>
    /// Heads high and far to the side and fires the animator's Death trigger with a stronger
    /// lateral force.
    /// </summary>
    public void BeginDeath()
    {
        CurrentGoal = HammerheadMoveGoal.DeathUp;
        bossAnimator.SetTrigger("Death");
        lateralForce = deathLateralForce;
        normalizedLateralForce = lateralForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
    }

    /// <summary>
    /// Only Forward or Upper can dive. The timer and crossedCenter are reset so the coming Lower
    /// arrival crosses to the other side first.
    /// </summary>
    void Dive()
    {
        if (CurrentGoal == HammerheadMoveGoal.Forward 
         || CurrentGoal == HammerheadMoveGoal.Upper)
        {
            currentTimeTilDive = 0;
            CurrentGoal = HammerheadMoveGoal.Lower;
            bossAnimator.SetBool("Diving", true);
            crossedCenter = false;
        }
    }

    /// <summary>
    /// Lower rises to Surface; above phase 2, Surface goes straight to Upper. Both paths reset
    /// crossedCenter so the next side arrival crosses first.
    /// </summary>
    void Rise()
    {
        if (CurrentGoal == HammerheadMoveGoal.Lower)
        {
            CurrentGoal = HammerheadMoveGoal.Surface;
            bossAnimator.SetBool("Rising", true);
            crossedCenter = false;
        }
        else if (CurrentGoal == HammerheadMoveGoal.Surface 
              && phaseController.CurrentPhase > 2)
        {
            CurrentGoal = HammerheadMoveGoal.Upper;
            bossAnimator.SetBool("Rising", true);
            crossedCenter = false;
        }
    }
}
