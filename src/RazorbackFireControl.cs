/*
 * Fires the Razorback boss's weapons by phase. Update reads the phase controller's current phase
 * and sets animator triggers for ready fireables, while FireFireable launches them by name with
 * the mover's force. Phase 2 spawns missiles or rollers at fixed positions, fires them, and
 * returns the boss to phase 1 once none remain active. Phase3Setup clears leftover ordinance and
 * Phase4Setup widens gun spread. Start must run first, since it caches the missile and roller
 * fireables by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class RazorbackFireControl : MonoBehaviour
{
    public BossPhaseController phaseController;
    public RazorbackMovement mover;
    public Transform missilePrefab;
    public Transform rollerPrefab;
    public Fireable[] controlledFireables;
    [Tooltip("Index in controlled fireables for the missile fireable.")]
    public int missileFireableIndex;
    [Tooltip("Index in controlled fireables for the roller fireable.")]
    public int rollerFireableIndex;
    [Tooltip("Index in controlled fireables for the left gun fireable.")]
    public int leftGunFireableIndex;
    [Tooltip("Index in controlled fireables for the left gun fireable.")]
    public int rightGunFireableIndex;
    [Tooltip("Index in controlled fireables for the wave fireable.")]
    public int waveFireableIndex;
    public Transform[] missilePositions;
    public Transform[] rollerPositions;
    public float phaseTwoExitCheckInterval = 1.0f;
    [Tooltip("How wild the gunfire is during phase 4.")]
    public float phaseFourFireVariance = 5.0f;

    private Animator fireAnim;
    private AudioSource firingSource;
    private MissileFireable missileFireable;
    private RollerFireable rollerFireable;
    /// <summary>
    /// Alternates each phase 2 entry between missiles and rollers; after missiles spawn it is
    /// false, so Update then fires the missile fireable, and the reverse holds for rollers.
    /// </summary>
    private bool missilesNext = true;
    private bool phase2SetupComplete;
    /// <summary>
    /// Every object spawned in phase 2; destroyed entries compare equal to null under Unity's
    /// object comparison and so count as gone.
    /// </summary>
    private List<GameObject> activeOrdinance = new List<GameObject>();
    private float nextExitCheck;
    private Transform createdOrdinance;

    // Start is called before the first frame update
    void Start()
    {
        fireAnim = GetComponent<Animator>();
        firingSource = GetComponent<AudioSource>();

        // These explicit casts throw if the fireables at these indices are not a MissileFireable
        // and a RollerFireable.
        missileFireable = (MissileFireable) controlledFireables[missileFireableIndex];
        rollerFireable = (RollerFireable) controlledFireables[rollerFireableIndex];
    }

    // Update is called once per frame
    void Update()
    {
        if (this.phaseController.CurrentPhase == 1)
        {
            // Fires the gun on the side opposite the strafe direction: strafing right uses the
            // left gun.
            if (mover.StrafingRight)
            {
                if (controlledFireables[leftGunFireableIndex].ReadyToFire())
                {
                    fireAnim.SetTrigger(controlledFireables[leftGunFireableIndex].animationTrigger);
                }
            }
            else
            {
                if (controlledFireables[rightGunFireableIndex].ReadyToFire())
                {
                    fireAnim.SetTrigger(controlledFireables[rightGunFireableIndex].animationTrigger);
                }
            }
        }
        else if (phaseController.CurrentPhase == 2)
        {
            // Setup runs on the first phase 2 frame only; firing starts on the frame after.
            if (!phase2SetupComplete)
            {
                Phase2Setup();
            }
            else
            {
                if (this.missilesNext)
                {
                    if (controlledFireables[rollerFireableIndex].ReadyToFire())
                    {
                        fireAnim.SetTrigger(controlledFireables[rollerFireableIndex].animationTrigger);
                    }
                }
                else
                {
                    if (controlledFireables[missileFireableIndex].ReadyToFire())
                    {
                        fireAnim.SetTrigger(controlledFireables[missileFireableIndex].animationTrigger);
                    }
                }
                // Checks at most once per phaseTwoExitCheckInterval: with 1.0 and a check at 20.0
                // s, the next is at 21.0 s. One still-active object keeps the boss in phase 2.
                if (Time.time >= nextExitCheck)
                {
                    bool anyOrdinanceActive = false;
                    foreach (GameObject g in activeOrdinance)
                    {
                        if (g != null && g.activeSelf)
                        {
                            anyOrdinanceActive = true;
                            break;
                        }
                    }
                    if (!anyOrdinanceActive)
                    {
                        // Clearing the flag makes the next phase 2 spawn the other ordinance type.
                        phase2SetupComplete = false;
                        activeOrdinance.Clear();
                        phaseController.EnterPhase(1);
                    }
                    nextExitCheck = Time.time + phaseTwoExitCheckInterval;
                }
            }
        }
        else if (phaseController.CurrentPhase == 3)
        {
            if (controlledFireables[waveFireableIndex].ReadyToFire())
            {
                fireAnim.SetTrigger(controlledFireables[waveFireableIndex].animationTrigger);
            }
        }
        else if (phaseController.CurrentPhase == 4)
        {
            // Both guns are polled independently, so each may trigger in the same frame.
            if (controlledFireables[rightGunFireableIndex].ReadyToFire())
            {
                fireAnim.SetTrigger(controlledFireables[rightGunFireableIndex].animationTrigger);
            }
            if (controlledFireables[leftGunFireableIndex].ReadyToFire())
            {
                fireAnim.SetTrigger(controlledFireables[leftGunFireableIndex].animationTrigger);
            }
        }
    }

    public void FireFireable(string fireableName)
    {
        foreach (Fireable f in controlledFireables)
        {
            // Every active fireable with a matching name fires, not only the first.
            if (f.fireableName == fireableName && f.gameObject.activeInHierarchy)
            {
                f.Fire(firingSource, mover.MovementForce);
            }
        }
    }

    /// <summary>
    /// RazorbackMovement calls this on each physics step while nearing a phase 1 corner, pushing
    /// back every fireable's next shot.
    /// </summary>
    public void ImposeFireDelay(float delay)
    {
        foreach (Fireable f in controlledFireables)
        {
            f.ResetNextFire(delay);
        }
    }

    public void Phase3Setup()
    {
        phase2SetupComplete = false;
        controlledFireables[waveFireableIndex].ResetNextFire(0.0f);
        // Blow up the left- and right-lane ordinance should they still be present
        EnemyBehavior e;
        // Only ordinance carrying an EnemyBehavior is destroyed; the list and both fireables'
        // lists are emptied either way, so none keep old references.
        foreach (GameObject g in activeOrdinance)
        {
            if (g != null)
            {
                e = g.GetComponent<EnemyBehavior>();
                if (e != null)
                {
                    e.GotDestroyed();
                }
            }
        }
        activeOrdinance.Clear();
        missileFireable.missiles.Clear();
        rollerFireable.rollers.Clear();
    }

    public void Phase4Setup()
    {
        // Turn up the red hotness
        foreach (Fireable f in controlledFireables)
        {
            // Non-projectile fireables are skipped because the as-cast returns null.
            ProjectileFireable p = f as ProjectileFireable;
            if (p != null)
            {
                p.fireVariance = phaseFourFireVariance;
            }
        }
    }

    private void Phase2Setup()
    {
        if (missilesNext)
        {
            missilesNext = false;
            foreach (Transform m in missilePositions)
            {
                // Each copy is parented to its position transform and registered with both the
                // exit check and the fireable that launches it.
                createdOrdinance = Instantiate(missilePrefab, m);
                activeOrdinance.Add(createdOrdinance.gameObject);
                missileFireable.missiles.Add(createdOrdinance.gameObject.GetComponent<Missile>());
                missileFireable.ResetNextFire(0.0f);
            }
        }
        else
        {
            missilesNext = true;
            foreach (Transform m in rollerPositions)
            {
                createdOrdinance = Instantiate(rollerPrefab, m);
                activeOrdinance.Add(createdOrdinance.gameObject);
                rollerFireable.rollers.Add(createdOrdinance.gameObject.GetComponent<Roller>());
                rollerFireable.ResetNextFire(0.0f);
            }
        }
        phase2SetupComplete = true;
    }
}
