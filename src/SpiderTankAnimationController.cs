/*
 * Turns the spider tank boss's fight state into Animator parameters and back. Update spawns the
 * perch once placement finishes, starts phase 1 when the player comes within introTriggerDistance,
 * returns from phase 2 to phase 1 when its timer runs out, and lowers any foot left unhit for
 * footRaiseDamageThresholdReset seconds. The EnterPhase methods, foot-shot handlers and
 * FootDestroyed are entered from outside, while the jump, stomp and core methods are driven by
 * animation events, so the trigger and bool names used here must match the Animator controller.
 * Death either plays the Kill animation or breaks the rig apart into physics-driven thighs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpiderTankAnimationController : MonoBehaviour
{

    [Tooltip("How close the player must be to trigger the intro jump.")]
    public float introTriggerDistance = 50f;
    /// <summary>
    /// Seconds phase 2 lasts before Update returns to phase 1; each stumble restarts this
    /// countdown.
    /// </summary>
    public float phase2Duration = 30f;
    private const float STUMBLE_COOLDOWN = 4f;

    public SpiderTankMovement mover;
    public GameObject cannonMount;
    public TurretSwivel headSwivel;
    public BossPhaseController phaseController;
    public Transform spawningPerch;

    [Header("Stomp Effects")]
    public Transform stompPrefab;
    public Transform foot0StompSpot, foot1StompSpot, foot2StompSpot;
    public Transform foot3StompSpot, foot4StompSpot, foot5StompSpot;

    [Header("Foot Movement Variables")]
    [Tooltip("Foot raises after taking this much damage continually.")]
    public float footRaiseDamageThreshold = 10f;
    [Tooltip("Amount of damage that causes the foot to raise regardless.")]
    public float footRaiseSingleHitDamage = 4f;
    [Tooltip("How long the 'continuous damage' interval is for foot raising.")]
    public float footRaiseDamageThresholdReset = 2.5f;
    /// <summary>
    /// Shared across all six feet: after any foot raises, hits on every foot are ignored for this
    /// long.
    /// </summary>
    const float RAISE_FOOT_COOLDOWN = 2.5f;
    public float stompMaxDamage = 30f;
    public float stompMinDamage = 5f;
    public float stompMaxDamageRadius = 3f;
    /// <summary>
    /// Damage falls off linearly between stompMaxDamageRadius and this radius, so this must be
    /// larger than stompMaxDamageRadius.
    /// </summary>
    public float stompMinDamageRadius = 8f;

    [Header("Death Effects")]
    public Transform explosionObject;
    public Transform explosionPoint;
    public UnityEvent onExplode;
    public float legMass = 100f;

    /// <summary>
    /// 0 before the intro jump, then 1, 2 or 3; SpiderTankMovement reads it through CurrentPhase to
    /// pick its optimal range.
    /// </summary>
    private int currentPhase;
    private float endPhase2At, nextStumbleAt, nextRaiseFoot;

    private Animator anim;
    private QuadPerch perch;
    private bool perchPlaced;
    private TurretSwivel cannonSwivel;
    private CannonFireable cannon;

    [HideInInspector]
    public bool StompingLeft, StompingRight;
    private float foot0Damage, foot0LastDamage;
    private float foot1Damage, foot1LastDamage;
    private float foot2Damage, foot2LastDamage;
    private float foot3Damage, foot3LastDamage;
    private float foot4Damage, foot4LastDamage;
    private float foot5Damage, foot5LastDamage;

    private List<Transform> destroyedLimbs = new List<Transform>();
    
    public int CurrentPhase { get { return currentPhase; } }

    /// <summary>
    /// Counted by FootDestroyed; at six, phase 2 no longer ends on its timer.
    /// </summary>
    int feetBroken = 0;

    void Awake()
    {
        anim = GetComponent<Animator>();
        cannon = cannonMount.GetComponent<CannonFireable>();
        cannonSwivel = cannonMount.GetComponent<TurretSwivel>();
    }

    void Update()
    {
        // Special instantiation case for the spawning perch
        if(mover.PlacementFinished && !perchPlaced && spawningPerch != null)
        {
            Transform createdPerch = GameObject.Instantiate(spawningPerch, phaseController.transform.position, phaseController.transform.rotation);
            perch = createdPerch.GetComponent<QuadPerch>();
            // We do manual initialization here to pass in the machine's Transform because
            // there's no Kinetic in this scene.
            perch.Initialize(transform);
            perchPlaced = true;
        }
        // Check if it's time for phase 1
        if(currentPhase == 0 && mover.forwardDistance <= introTriggerDistance)
        {
            currentPhase = 1;
            anim.SetTrigger("Jump");
            mover.MoveState = SpiderTankMovementState.Jumping;
        }
        // Check if it's time for phase 1 after phase 2's stumble
        if(currentPhase == 2 && feetBroken < 6 && Time.time >= endPhase2At)
        {
            currentPhase = 1;
            EnterPhase1();
        }

        // Reset damage trackers if for a period of time continuous damage was not being applied
        if(Time.time > foot0LastDamage + footRaiseDamageThresholdReset)
        {
            foot0Damage = 0f;
            anim.SetBool("Foot0Raised", false);
        }
        if (Time.time > foot1LastDamage + footRaiseDamageThresholdReset)
        {
            foot1Damage = 0f;
            anim.SetBool("Foot1Raised", false);
        }
        if (Time.time > foot2LastDamage + footRaiseDamageThresholdReset)
        {
            foot2Damage = 0f;
            anim.SetBool("Foot2Raised", false);
        }
        if (Time.time > foot3LastDamage + footRaiseDamageThresholdReset)
        {
            foot3Damage = 0f;
            anim.SetBool("Foot3Raised", false);
        }
        if (Time.time > foot4LastDamage + footRaiseDamageThresholdReset)
        {
            foot4Damage = 0f;
            anim.SetBool("Foot4Raised", false);
        }
        if (Time.time > foot5LastDamage + footRaiseDamageThresholdReset)
        {
            foot5Damage = 0f;
            anim.SetBool("Foot5Raised", false);
        }
    }

    public void StartBossSlomo()
    {
        // Precondition: the perch must already exist, which needs spawningPerch set and placement
        // finished.
        perch.QuadDetached();
        Slomo.State = SlowMotionState.SlowingBoss;
    }

    public void EnterPhase1()
    {
        currentPhase = 1;
        phaseController.EnterPhase(1);
        // Puts the mover back to Cruising, and the next line clears a Jump trigger that has not
        // yet been consumed.
        EndJump();
        anim.ResetTrigger("Jump");
        anim.SetBool("Raised", true);
        anim.SetBool("Forward", true);
        anim.SetBool("CoreLowered", false);
    }

    public void EnterPhase2()
    {
        currentPhase = 2;
        endPhase2At = Time.time + phase2Duration;
        anim.ResetTrigger("Stumble");
        anim.SetTrigger("Jump");
        anim.SetBool("Raised", false);
        anim.SetBool("Forward", false);
        anim.SetBool("CoreLowered", true);
    }

    public void EnterPhase3()
    {
        currentPhase = 3;
        anim.SetBool("Raised", true);
        anim.SetBool("Forward", false);
        anim.SetBool("CoreLowered", true);
        // Phase 3 speeds up the cannon and both swivels and shifts the head's aim point 5 units
        // along z.
        cannon.fireRate = 4f;
        cannonSwivel.lookSpeed = 25f;
        headSwivel.lookSpeed = 25f;
        headSwivel.lookOffset = new Vector3(0f, 0f, 5f);
    }

    // Called by leg components
    public void FootDestroyed()
    {
        feetBroken++;
        Stumble();
    }

    public void Stumble()
    {
        // Ignored in phase 1 and within STUMBLE_COOLDOWN of the last stumble; FootDestroyed still
        // counts the broken foot when the stumble is skipped.
        if(Time.time >= nextStumbleAt && currentPhase != 1)
        {
            anim.SetTrigger("Stumble");
            endPhase2At = Time.time + phase2Duration;
            nextStumbleAt = Time.time + STUMBLE_COOLDOWN;
        }
        
    }

    /// <summary>
    /// Called by BossPhaseController
    /// </summary>
    public void TriggerJump()
    {
        anim.SetTrigger("Jump");
    }

    // These functions Called by animation events

    public void BeginJump()
    {
        // Only a stopped or cruising tank starts jumping, so this event cannot override the Dying
        // or Exploded states.
        if (mover.MoveState == SpiderTankMovementState.Stopped || mover.MoveState == SpiderTankMovementState.Cruising)
            mover.MoveState = SpiderTankMovementState.Jumping;
    }

    public void EndJump()
    {
        mover.MoveState = SpiderTankMovementState.Cruising;
    }

    public void LowerCore()
    {
        anim.SetBool("CoreLowered", true);
    }

    public void FootStomp(int footNum)
    {
        // Feet 0 and 4 are refused while StompingLeft is set, feet 1 and 5 while StompingRight is
        // set; other foot numbers do nothing.
        if(footNum == 0 && !StompingLeft)
        {
            anim.SetTrigger("Foot0Stomp");
            StompingLeft = true;
        }
        else if(footNum == 1 && !StompingRight)
        {
            anim.SetTrigger("Foot1Stomp");
            StompingRight = true;
        }
        else if(footNum == 4 && !StompingLeft)
        {
            anim.SetTrigger("Foot4Stomp");
            StompingLeft = true;
        }
        else if(footNum == 5 && !StompingRight)
        {
            anim.SetTrigger("Foot5Stomp");
            StompingRight = true;
        }
    }

    /// <summary>
    /// Only feet 0 and 1 have fast stomps, and they bypass the side flags.
    /// </summary>
    public void FastFootStomp(int footNum)
    {
        if(footNum == 0)
            anim.SetTrigger("Foot0StompFast");
        else if(footNum == 1)
            anim.SetTrigger("Foot1StompFast");
    }

    public void FootStompReset(int footNum)
    {
        // Feet 0 and 1 clear both their normal and fast triggers, since either may be pending.
        if(footNum == 0)
        {
            anim.ResetTrigger("Foot0Stomp");
            anim.ResetTrigger("Foot0StompFast");
        }
        else if(footNum == 1)
        {
            anim.ResetTrigger("Foot1Stomp");
            anim.ResetTrigger("Foot1StompFast");
        }
        else if(footNum == 4)
            anim.ResetTrigger("Foot4Stomp");
        else if(footNum == 5)
            anim.ResetTrigger("Foot5Stomp");
    }

    public void CreateStompEffect(int footNum)
    {
        // No stomp effect or damage lands while the tank is in the air.
        if (mover.MoveState == SpiderTankMovementState.Jumping)
            return;

        if(footNum == 0)
        {
            Instantiate(stompPrefab, foot0StompSpot);
            StompDamageCheck(foot0StompSpot.position);
        }
        else if(footNum == 1)
        {
            Instantiate(stompPrefab, foot1StompSpot);
            StompDamageCheck(foot1StompSpot.position);
        }
        else if(footNum == 4)
        {
            Instantiate(stompPrefab, foot4StompSpot);
            StompDamageCheck(foot4StompSpot.position);
        }
        else if(footNum == 5)
        {
            Instantiate(stompPrefab, foot5StompSpot);
            StompDamageCheck(foot5StompSpot.position);
        }
    }

    public void EndFoodStompRight() { StompingRight = false; }
    public void EndFoodStompLeft() { StompingLeft = false; }

    /// <summary>
    /// Full stompMaxDamage inside stompMaxDamageRadius, then linear falloff to stompMinDamage at
    /// stompMinDamageRadius, nothing beyond. Example with defaults 3, 8, 30, 5: at distance 5.5 the
    /// fraction is (5.5 - 3) / (8 - 3) = 0.5, so damage = 25 * 0.5 + 5 = 17.5. The same amount is
    /// taken off the player's speed.
    /// </summary>
    void StompDamageCheck(Vector3 stompPos)
    {
        float distance = (Player.Bike.transform.position - stompPos).magnitude;
        if (distance < stompMaxDamageRadius)
        {
            // Vector from the bike to the tank's own origin, not to the stomp point, and not
            // normalized.
            Vector3 pushback = transform.position - Player.Bike.transform.position;
            Player.Collision.DamagingHit(stompMaxDamage, pushback, true);
            Player.Collision.ConstrainSpeed(Player.Follower.speed - stompMaxDamage, true);
        }
        else if(distance <= stompMinDamageRadius)
        {
            Vector3 pushback = transform.position - Player.Bike.transform.position;
            float damage = (stompMaxDamage - stompMinDamage) * (1f - ((distance - stompMaxDamageRadius) / (stompMinDamageRadius - stompMaxDamageRadius))) + stompMinDamage;
            Player.Collision.DamagingHit(damage, pushback, true);
            Player.Collision.ConstrainSpeed(Player.Follower.speed - damage, true);
        }
    }

    // These functions each called by an enemy part on that leg of the quad

    public void Foot0Shot(HitData data)
    {
        CheckFootLift(0, data.hitDamage);
    }

    public void Foot1Shot(HitData data)
    {
        CheckFootLift(1, data.hitDamage);
    }

    public void Foot2Shot(HitData data)
    {
        CheckFootLift(2, data.hitDamage);
    }

    public void Foot3Shot(HitData data)
    {
        CheckFootLift(3, data.hitDamage);
    }

    public void Foot4Shot(HitData data)
    {
        CheckFootLift(4, data.hitDamage);
    }

    public void Foot5Shot(HitData data)
    {
        CheckFootLift(5, data.hitDamage);
    }

    /// <summary>
    /// Hits during the shared raise cooldown are dropped before being added to the foot's total. A
    /// foot raises when one hit reaches footRaiseSingleHitDamage or its recent total reaches
    /// footRaiseDamageThreshold; with defaults, hits of 3 each second raise it on the fourth (12
    /// &gt;= 10). Feet 0, 2, 4 form one side and 1, 3, 5 the other, and raising a foot lowers the
    /// other two on its side.
    /// </summary>
    private void CheckFootLift(int footNum, float damage)
    {
        if (damage <= 0 || Time.time < nextRaiseFoot)
            return;

        if(footNum == 0)
        {
            foot0Damage += damage;
            foot0LastDamage = Time.time;

            if(foot0Damage >= footRaiseDamageThreshold || damage >= footRaiseSingleHitDamage)
            {
                anim.SetBool("Foot0Raised", true);
                anim.SetBool("Foot2Raised", false);
                anim.SetBool("Foot4Raised", false);
                nextRaiseFoot = Time.time + RAISE_FOOT_COOLDOWN;
            }
        }
        else if(footNum == 1)
        {
            foot1Damage += damage;
            foot1LastDamage = Time.time;

            if(foot1Damage >= footRaiseDamageThreshold || damage >= footRaiseSingleHitDamage)
            {
                anim.SetBool("Foot1Raised", true);
                anim.SetBool("Foot3Raised", false);
                anim.SetBool("Foot5Raised", false);
                nextRaiseFoot = Time.time + RAISE_FOOT_COOLDOWN;
            }
        }
        else if(footNum == 2)
        {
            foot2Damage += damage;
            foot2LastDamage = Time.time;

            if (foot2Damage >= footRaiseDamageThreshold || damage >= footRaiseSingleHitDamage)
            {
                anim.SetBool("Foot0Raised", false);
                anim.SetBool("Foot2Raised", true);
                anim.SetBool("Foot4Raised", false);
                nextRaiseFoot = Time.time + RAISE_FOOT_COOLDOWN;
            }
        }
        else if(footNum == 3)
        {
            foot3Damage += damage;
            foot3LastDamage = Time.time;

            if (foot3Damage >= footRaiseDamageThreshold || damage >= footRaiseSingleHitDamage)
            {
                anim.SetBool("Foot1Raised", false);
                anim.SetBool("Foot3Raised", true);
                anim.SetBool("Foot5Raised", false);
                nextRaiseFoot = Time.time + RAISE_FOOT_COOLDOWN;
            }
        }
        else if(footNum == 4)
        {
            foot4Damage += damage;
            foot4LastDamage = Time.time;

            if (foot4Damage >= footRaiseDamageThreshold || damage >= footRaiseSingleHitDamage)
            {
                anim.SetBool("Foot0Raised", false);
                anim.SetBool("Foot2Raised", false);
                anim.SetBool("Foot4Raised", true);
                nextRaiseFoot = Time.time + RAISE_FOOT_COOLDOWN;
            }
        }
        else if(footNum == 5)
        {
            foot5Damage += damage;
            foot5LastDamage = Time.time;

            if (foot5Damage >= footRaiseDamageThreshold || damage >= footRaiseSingleHitDamage)
            {
                anim.SetBool("Foot1Raised", false);
                anim.SetBool("Foot3Raised", false);
                anim.SetBool("Foot5Raised", true);
                nextRaiseFoot = Time.time + RAISE_FOOT_COOLDOWN;
            }
        }
    }

    public void RunDeathAnimation()
    {
        // A tank killed mid-jump skips the Kill animation and breaks apart at once.
        if(mover.MoveState == SpiderTankMovementState.Jumping)
        {
            Explode();
            return;
        }

        anim.SetTrigger("Kill");
        mover.MoveState = SpiderTankMovementState.Dying;
    }

    public void Explode()
    {
        // Disabling the Animator stops it from posing the limbs that are about to be handed to
        // physics.
        anim.enabled = false;
        StartCoroutine(BossExplosion());
    }

    IEnumerator BossExplosion()
    {
        mover.MoveState = SpiderTankMovementState.Exploded;
        // Only direct children whose name contains Thigh are collected, and they are gathered
        // before any reparenting because detaching them inside the foreach over transform would
        // change the child list being walked.
        destroyedLimbs.Clear();
        foreach(Transform child in transform)
        {
            if(child.name.Contains("Thigh"))
            {
                destroyedLimbs.Add(child);
            }
        }
        yield return null;
        // detach and attach rigidbodies to each limb
        foreach(Transform t in destroyedLimbs)
        {
            // World position and rotation are saved and reapplied around the reparent and
            // Rigidbody setup, so each thigh starts falling from where it was drawn.
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            t.SetParent(null, true);
            Rigidbody rb = t.gameObject.AddComponent<Rigidbody>();
            rb.mass = legMass;
            rb.drag = 5f;
            rb.angularDrag = 0f;
            rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
            rb.useGravity = true;
            rb.isKinematic = false;
            t.position = pos;
            t.rotation = rot;
        }
        // One more frame passes so the thighs are detached physics bodies before the explosion is
        // spawned and onExplode listeners run.
        yield return null;
        Instantiate(explosionObject, explosionPoint.position, explosionPoint.rotation);
        onExplode?.Invoke();
    }
}
