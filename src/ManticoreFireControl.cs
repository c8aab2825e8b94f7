/*
 * Coordinates a boss's turrets, head swivel, siren and rollers from its distance along the path
 * relative to the player. While unlocked and before the final phase, Update releases the swivels
 * once the gap reaches lockOnRange. It sets each turret animator's Suppress flag once the gap
 * reaches fireRange. Inside lockOnRange the swivels recenter and suppression stops.
 * BeginFinalPhase switches Update to firing the roller launcher whenever it is ready. RollAndSpawn
 * fills that launcher and starts the drone spawner.
 */
using UnityEngine;

public class ManticoreFireControl : MonoBehaviour
{
    public Follower follower;
    public TurretFireControl leftFireControl;
    public TurretSwivel leftSwivel;
    public TurretFireControl rightFireControl;
    public TurretSwivel rightSwivel;
    public TurretSwivel headSwivel;

    public float lockOnRange = 100;
    public float fireRange = 200;
    public float minSirenInterval = 45f;

    public BossEnemySpawner droneSpawner;

    public float downForce = 120f;

    [Header("Roller Stuff")]
    public Transform rollerPrefab;
    public RollerFireable rollerFireable;
    public Transform[] rollerPositions;
    public float firstFireDelay = 6.5f;

    Fireable leftFire;
    Fireable rightFire;
    Animator leftTurretAnim;
    Animator rightTurretAnim;
    Transform createdOrdinance;
    bool headLocked = true;
    bool finalPhase = false;
    float distDiff;
    float lastSiren = 0;

    public AudioSource sirenSource;

    void Awake()
    {
        leftFire = leftSwivel.GetComponent<Fireable>();
        rightFire = rightSwivel.GetComponent<Fireable>();

        leftTurretAnim = leftFireControl.GetComponent<Animator>();
        rightTurretAnim = rightFireControl.GetComponent<Animator>();

        rightFireControl.FireLocked = true;
        leftFireControl.FireLocked = true;
    }

    void Update()
    {
        if (finalPhase)
        {
            if (rollerFireable.ReadyToFire())
            {
                rollerFireable.Fire(sirenSource, follower.MovementForce);
            }
        }
        else if (!headLocked)
        {
            // The sign is dropped below, so being ahead or behind is treated the same. With ranges
            // 100 and 200, a gap of 150 releases aiming without suppressing, and a gap of 250 does
            // both.
            distDiff = follower.DistanceOnPath - Player.DistanceOnPath;
            if (Mathf.Abs(distDiff) >= lockOnRange)
            {
                // Recenter acts as a latch: the swivels are released, and the siren considered,
                // only on the first frame past lockOnRange.
                if (headSwivel.Recenter == true)
                {
                    headSwivel.Recenter = false;
                    leftSwivel.Recenter = false;
                    rightSwivel.Recenter = false;

                    // HeadLock also resets lastSiren, so the siren waits a full minSirenInterval
                    // after every lock change.
                    if (Time.time >= lastSiren + minSirenInterval)
                    {
                        sirenSource.Play();
                        lastSiren = Time.time;
                    }
                }

                Fire(Mathf.Abs(distDiff) >= fireRange);

            }
            else
            {
                headSwivel.Recenter = true;
                leftSwivel.Recenter = true;
                rightSwivel.Recenter = true;

                Fire(false);
            }
        }
    }

    public void BeginFinalPhase()
    {
        finalPhase = true;
        headSwivel.Recenter = true;
        leftSwivel.Recenter = false;
        rightSwivel.Recenter = false;
        // Both side swivels get zero Y limits, and Suppress is turned off before Update moves to
        // roller fire.
        leftSwivel.yLockMin = 0;
        leftSwivel.yLockMax = 0;
        rightSwivel.yLockMin = 0;
        rightSwivel.yLockMax = 0;

        Fire(false);
    }

    public void HeadLock(bool locked)
    {
        headLocked = locked;
        headSwivel.Locked = locked;
        leftSwivel.Locked = locked;
        rightSwivel.Locked = locked;

        lastSiren = Time.time;
    }

    public void Fire(bool firing)
    {
        leftTurretAnim.SetBool("Suppress", firing);
        rightTurretAnim.SetBool("Suppress", firing);
    }

    public void RollAndSpawn()
    {
        foreach (var p in rollerPositions)
        {
            // Each roller is parented to its position transform; createdOrdinance holds only the
            // latest one.
            createdOrdinance = Instantiate(rollerPrefab, p);
            Roller r = createdOrdinance.gameObject.GetComponent<Roller>();

            r.downVelocity = downForce;

            rollerFireable.rollers.Add(r);
            // This is called once per roller, always with the same firstFireDelay.
            rollerFireable.ResetNextFire(firstFireDelay);
        }

        droneSpawner.Spawning = true;
    }
}
