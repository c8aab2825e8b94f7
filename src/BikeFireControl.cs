/*
 * Triggers fire animations for a bike's weapons and fires those weapons when asked by name. Update
 * scans the active fireables and sets each ready fireable's animation trigger, holding gun fire
 * unless the bike is ahead of the player. Once no active weapon has ammo left, it hands movement
 * from enemyMover to basicMover. FireFireable and the strafing methods act on the same enemyMover.
 */
using UnityEngine;

public class BikeFireControl : MonoBehaviour
{
    public bool GotDestroyed { get; set; }
    public ArmedBikeMovement enemyMover;
    public BasicBikeMovement basicMover;
    public Fireable[] controlledFireables = new Fireable[0];
    [Range(0f, 1f), Tooltip("How close to directly in front of the player the enemy must be to begin a strafe fire. With 1 being directly ahead.")]
    public float aheadnessStrafeThreshold;

    private Animator fireAnim;
    private AudioSource source;

    private void Start()
    {
        source = GetComponent<AudioSource>();
        fireAnim = GetComponent<Animator>();
        
        foreach (var fireable in controlledFireables)
        {
            fireable.Init(0f);
        }
    }

    void Update()
    {
        // Starts true, so a bike with no active fireables, or one flagged GotDestroyed, also
        // counts as empty.
        var allFireablesAreEmpty = true;

        if (!GotDestroyed)
        {
            foreach (var fireable in controlledFireables)
            {
                if (fireable.gameObject.activeInHierarchy)
                {
                    if (!fireable.IsEmpty)
                    {
                        allFireablesAreEmpty = false;
                    }

                    if (fireable.ReadyToFire()
                        && !string.IsNullOrEmpty(fireable.animationTrigger))
                    {
                        if (fireable.animationTrigger == "GunFire")
                        {
                            // The dot of the normalized player-to-enemy vector with the bike's
                            // forward measures how far ahead the bike is. At 45° off, the dot is
                            // about 0.71, so a threshold of 0.8 skips the trigger.
                            if (Vector3.Dot(enemyMover.PlayerToEnemy.normalized, enemyMover.transform.forward) < aheadnessStrafeThreshold)
                            {
                                // Enemy is not in front of the player, save the bullets for someone else
                                continue;
                            }
                        }
                        
                        fireAnim.SetTrigger(fireable.animationTrigger);
                    }
                }
            }
        }

        // Checking enemyMover.enabled makes the swap to basicMover happen only once.
        if (allFireablesAreEmpty && enemyMover.enabled)
        {
            enemyMover.enabled = false;
            basicMover.enabled = true;
        }
    }

    public void FireFireable(string fireableName)
    {
        if (GotDestroyed)
        {
            return;
        }
        
        // Whichever mover is enabled supplies the reference force, so shots inherit the bike's
        // current movement.
        var refFireForce = enemyMover.enabled ? enemyMover.MovementForce : basicMover.MovementForce;
        
        foreach (var fireable in controlledFireables)
        {
            // Every active fireable with a matching name fires, so duplicates fire together.
            if (fireable.fireableName == fireableName
                && fireable.gameObject.activeInHierarchy)
            {
                fireable.Fire(source, refFireForce);
            }
        }
    }

    public void StartStrafing()
    {
        enemyMover.Strafing = StrafingState.Strafing;
    }

    public void StartRecovering()
    {
        enemyMover.Strafing = StrafingState.Recovering;
    }

    public void EndRecovery()
    {
        enemyMover.Strafing = StrafingState.None;
    }
}
