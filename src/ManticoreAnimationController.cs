/*
 * Runs a multi-phase boss fight by reacting to outside calls and driving a phase controller, the
 * boss's path follower and the player's speed limits. In phase 0, Update waits until the player
 * gets close along the path, then Startup moves to phase 1 and starts the leg walk after a delay.
 * Leg, turret and core callbacks step the phases up to 4. In phase 4, Takeoff sets detached, and
 * Update then keeps the boss a set distance ahead of the player and triggers attacks on a timer.
 * After four weak point breaks the boss is marked dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Utility;

public class ManticoreAnimationController : MonoBehaviour
{
    public BossPhaseController phaseController;
    public Follower follower;
    public ManticoreFireControl fireControl;
    public AudioSource animatorAudio;

    public AudioClip coreDrop;

    public GameObject pelvis;

    public Transform destroyedLegs;

    public GameObject[] lasers;

    public Transform interruptExplosion;

    public float phase1TriggerDistance = 40f;

    public float walkSpeed = 45f;

    public float playerSpeedControl = 0.75f;
    public float playerSlowest = 12f;

    [Header("Phase 4 Variables")]
    public float aheadDistance = 250;
    public float minSpeed = 30f;
    public float maxSpeed = 200f;

    public float acceleration = 4f;

    public float phase4PlayerBaseSpeed = 60f;
    [Range(0f, 1f)]
    public float phase4MovementControl = 0.6f;

    public float phase4CorneringSlowest = 35f;

    public float firingFrequency = 30f;
    public float firstFire = 20f;


    [Tooltip("Number of hits to weak point that will interrupt the firing sequence.")]
    public int interruptFireHitPoints = 25;

    [Header("Death Variables")]
    public TimedObjectDestructor destructor;
    public Transform deathExplosion;
    public Transform deathSmoke;
    private Animator anim;

    private int legsDestroyed;
    private int coresDestroyed;
    private int phase4CoresDestroyed;

    private bool detached;
    private float nextFire;
    private bool dead;

    private float hitsTowardInterrupt;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void Update()
    {
        if (phaseController.CurrentPhase == 0)
        {
            // Fires once the player is within phase1TriggerDistance behind the boss on the path.
            // For example, with the boss at 100 and a trigger of 40, it fires when the player
            // reaches 60. Startup leaves phase 0, so this branch runs only once.
            if (Player.DistanceOnPath + phase1TriggerDistance >= follower.DistanceOnPath)
            {
                Startup();
            }
        }
        else if (phaseController.CurrentPhase == 4 && detached)
        {
            // Once dead, the boss stops tracking the player and stops attacking, and heads off at
            // maxSpeed.
            if (dead)
            {
                follower.TargetSpeed = maxSpeed;
            }
            else
            {
                follower.TargetSpeed = GetSpeedTarget();

                if (Time.time >= nextFire)
                {
                    // Animator triggers stay set until used, so a leftover Interrupt from a weak
                    // point break is cleared before the new Attack.
                    anim.ResetTrigger("Interrupt");
                    anim.SetTrigger("Attack");
                    // The first attack time comes from firstFire in Takeoff, and each later one is
                    // firingFrequency seconds after the previous one.
                    nextFire = Time.time + firingFrequency;
                }
            }
        }
    }

    public void Startup()
    {
        Slomo.State = SlowMotionState.SlowingBoss;
        phaseController.AdvancePhase(1);
        StartCoroutine(LegStartup(2.667f));
    }

    public void HeadDetach()
    {
        anim.SetTrigger("Detach");
        follower.TargetSpeed = 0f;
        foreach (GameObject g in lasers)
        {
            g.SetActive(false);
        }
    }

    public void ByeByeLegs()
    {
        pelvis.SetActive(false);
        Instantiate(destroyedLegs, pelvis.transform.position, pelvis.transform.rotation);
    }

    public void Takeoff()
    {
        // Update's phase 4 branch runs only while this is true, so speed tracking and attacks wait
        // for takeoff.
        detached = true;
        nextFire = Time.time + firstFire;
        follower.TargetSpeed = maxSpeed;
        follower.accelerationRate = acceleration;
        Phase4AltBehavior();
        Player.SetPlayerSpeedRange(phase4PlayerBaseSpeed, phase4MovementControl, phase4CorneringSlowest);
    }

    public void Phase4AltBehavior()
    {
        fireControl.RollAndSpawn();
    }

    public void HaltSpawning()
    {
        fireControl.droneSpawner.Spawning = false;
    }

    public void CoreDrop()
    {
        anim.SetTrigger("ExposeCore");
        animatorAudio.clip = coreDrop;
        animatorAudio.Play();
    }

    public void ActivateLasers()
    {
        foreach (GameObject g in lasers)
        {
            g.SetActive(true);
        }
    }

    public void DestroyLeg(int legNum)
    {
        legsDestroyed++;
        // The animator bool name is built from the leg number, so leg 2 sets "Leg2Broken".
        anim.SetBool("Leg" + legNum + "Broken", true);
        // The first leg broken in phase 1 moves to phase 2. Phase 3 needs four legs in total, and
        // that count includes the one from phase 1.
        if (phaseController.CurrentPhase == 1)
        {
            phaseController.AdvancePhase(2);
        }
        else if (phaseController.CurrentPhase == 2 && legsDestroyed >= 4)
        {
            phaseController.AdvancePhase(3);
        }
    }

    public void DestroyedCore()
    {
        coresDestroyed++;
        // Phase 4 needs both cores, counted across calls.
        if (coresDestroyed >= 2)
        {
            phaseController.AdvancePhase(4);
        }
    }

    public void DestroyedTurret()
    {
        if (phaseController.CurrentPhase == 1)
        {
            phaseController.AdvancePhase(2);
        }
    }

    public void StartFiring()
    {
        hitsTowardInterrupt = 0f;
        fireControl.Fire(true);
    }

    public void StopFiring()
    {
        fireControl.Fire(false);
    }

    public void Phase4WeakpointBroken()
    {
        hitsTowardInterrupt = 0f;
        anim.SetTrigger("Interrupt");
        StopFiring();
        phase4CoresDestroyed++;
        // The fourth break kills the boss, and Update then ignores the player and firing schedule.
        if (phase4CoresDestroyed >= 4)
        {
            anim.SetTrigger("Dead");
            StopFiring();
            dead = true;
        }
    }

    public void FinalExplosion()
    {
        Vector3 explosionPosition = fireControl.transform.position;
        destructor.enabled = true;
        Instantiate(deathExplosion, explosionPosition, Quaternion.identity);
        Instantiate(deathSmoke, explosionPosition, Quaternion.identity);
    }

    float GetSpeedTarget()
    {
        // Any distance past aheadDistance is taken off the player's speed. For example, boss at
        // 400, player at 100 and ahead 250 give 50, so a player speed of 80 gives 30. The result
        // is then clamped to the range minSpeed to maxSpeed.
        float distanceBetween = follower.DistanceOnPath - Player.DistanceOnPath - aheadDistance;
        float enemySpeed = Player.Follower.speed - distanceBetween;
        if (enemySpeed > maxSpeed)
        {
            enemySpeed = maxSpeed;
        }
        else if (enemySpeed < minSpeed)
        {
            enemySpeed = minSpeed;
        }

        return enemySpeed;
    }

    IEnumerator LegStartup(float afterSec)
    {
        yield return new WaitForSeconds(afterSec);
        follower.TargetSpeed = walkSpeed;
        // Limits the player to the walking pace, using the phase 1 control and slowest values.
        Player.SetPlayerSpeedRange(walkSpeed, playerSpeedControl, playerSlowest);
        anim.SetTrigger("StartLegCycle");
    }
}
