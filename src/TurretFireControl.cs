/*
 * Sets a turret's fire animation trigger for each active, ready Fireable, unless the turret is
 * locked or destroyed. FireFireable then fires every active fireable with the given name, adding
 * the velocity of the enemy's movement so shots inherit that motion. SwivelLock freezes or frees
 * every swivel in the children.
 */
using System;
using UnityEngine;

public class TurretFireControl : MonoBehaviour
{
    [Tooltip("The enemy game object that contains its movement controllers.")]
    public GameObject enemyObject;
    public bool quickFiring;
    public Fireable[] controlledFireables = new Fireable[0];
    public Vector2 startFireRandomization = Vector2.zero;
    public bool FireLocked { get; set; }
    public bool GotDestroyed { get; set; }

    Vector3 movementVel = Vector3.zero;
    EnemyMovement[] movers;
    Follower follower;

    Animator fireAnim;
    AudioSource source;

    private void Start()
    {
        source = GetComponent<AudioSource>();
        fireAnim = GetComponent<Animator>();
        fireAnim.SetBool("QuickFire", quickFiring);
        if (enemyObject != null)
        {
            movers = enemyObject.GetComponents<EnemyMovement>();
            follower = enemyObject.GetComponent<Follower>();
        }

        // A single random start delay is drawn and shared by all fireables on this turret.
        float randFire = UnityEngine.Random.Range(startFireRandomization.x, startFireRandomization.y);

        foreach (Fireable fireable in controlledFireables)
        {
            fireable.Init(randFire);
        }
    }

    private void Update()
    {
        if (!FireLocked && !GotDestroyed)
        {
            foreach (Fireable fireable in controlledFireables)
            {
                // Fireables that are inactive, have no trigger, or are not ready are skipped this
                // frame.
                if (fireable.gameObject.activeInHierarchy && !String.IsNullOrEmpty(fireable.animationTrigger) && fireable.ReadyToFire())
                {
                    if (fireable.animationTrigger.Contains("Gatling"))
                    {
                        // Once a Gatling trigger fires, QuickFire stays true, because nothing in
                        // this class resets it.
                        fireAnim.SetBool("QuickFire", true);
                    }

                    // Triggers containing "X2" skip the shared AnyFire trigger and set only their
                    // own.
                    if (!fireable.animationTrigger.Contains("X2"))
                    {
                        fireAnim.SetTrigger("AnyFire");
                    }

                    fireAnim.SetTrigger(fireable.animationTrigger);
                }
            }
        } 
    }

    public void FireFireable(string fireableName)
    {
        if (GotDestroyed)
        {
            return;
        }

        // The force comes from the first enabled EnemyMovement. If none is enabled, movementVel
        // keeps its previous value, which starts at zero. The Follower is only used when no movers
        // exist.
        if (movers != null && movers.Length > 0)
        {
            foreach (EnemyMovement mover in movers)
            {
                if (mover.enabled)
                {
                    movementVel = mover.MovementForce;
                    break;
                }
            }
        }
        else if (follower != null)
        {
            movementVel = follower.MovementForce;
        }

        foreach (Fireable fireable in controlledFireables)
        {
            // Every active fireable with a matching name fires, not just the first.
            if (fireable.fireableName == fireableName && fireable.gameObject.activeInHierarchy)
            {
                fireable.Fire(source, movementVel);
            }
        }
    }

    public void IdleInterrupt()
    {
        fireAnim.SetTrigger("Idle");
    }

    public void SwivelLock(bool isLocked)
    {
        foreach (TurretSwivel swivel in GetComponentsInChildren<TurretSwivel>())
        {
            swivel.Locked = isLocked;
        }
    }
}
