/*
 * Runs a train car's main cannon. It wakes once the car is within activateAtDistance cars of the
 * player's adjacent index, then sets the fire animation trigger whenever the intact cannon, or
 * after BreakCannon the broken one, is ready. The fire methods launch shots with the train's
 * movement force added. Overheat and Cooled switch whether the barrels take sidearm damage.
 */
using UnityEngine;

public class BossTrainFireControl : MonoBehaviour
{
    [Tooltip("How close the train car index must be before cannon activates.")]
    public int activateAtDistance = 5;

    public Follower follower;
    public BossTrainBehavior behavior;
    public Fireable cannonFull;
    public Fireable brokeCannon;
    public Animator weakpointAAnim;
    public Animator weakpointBAnim;

    public Hitable[] barrelHitables;
    public Transform overheatHitParticles;
    public Transform cooledHitParticles;

    bool cannonActive;
    bool cannonBroken;

    Animator fireAnim;
    AudioSource source;

    private void Awake()
    {
        fireAnim = GetComponent<Animator>();
        source = GetComponent<AudioSource>();
    }

    private void Update()
    {
        // The distance is counted in cars ahead of the adjacent index. For example, car 12 with
        // adjacent 8 is 4 away, which is within 5. Cars at or behind the adjacent index give zero
        // or negative distances and also activate.
        if (!cannonActive && behavior.CarIndex - BossTrainCarManager.CurrentAdjacentIndex <= activateAtDistance)
        {
            cannonActive = true;
            // Resetting with 0 on activation resets the intact cannon's firing timer through
            // ResetNextFire.
            cannonFull.ResetNextFire(0f);
            fireAnim.SetTrigger("Activate");
        }
        else if (cannonActive)
        {
            // Once broken, the intact cannon is no longer checked, and the broken cannon's
            // readiness drives firing instead.
            if (!cannonBroken && cannonFull.ReadyToFire())
            {
                fireAnim.SetTrigger(cannonFull.animationTrigger);
            }
            else if (cannonBroken && brokeCannon.ReadyToFire())
            {
                fireAnim.SetTrigger(brokeCannon.animationTrigger);
            }
        }
    }

    public void FireCannon()
    {
        cannonFull.Fire(source, follower.MovementForce);
    }

    public void FireBrokeCannon()
    {
        brokeCannon.Fire(source, follower.MovementForce);
    }

    public void Overheat()
    {
        weakpointAAnim.SetTrigger("Overheat");
        weakpointBAnim.SetTrigger("Overheat");

        foreach (Hitable barrel in barrelHitables)
        {
            // While overheated, sidearm hits on the barrels deal full damage and use the overheat
            // particles. Cooled sets the multiplier back to 0.
            barrel.sidearmDamageMultiplier = 1f;
            barrel.hitParticlesSidearm = overheatHitParticles;
        }
    }

    public void Cooled()
    {
        foreach (Hitable barrel in barrelHitables)
        {
            barrel.sidearmDamageMultiplier = 0f;
            barrel.hitParticlesSidearm = cooledHitParticles;
        }
    }

    public void BreakCannon()
    {
        cannonBroken = true;
        brokeCannon.ResetNextFire(0f);
        fireAnim.SetBool("Melted", true);
    }

    public void IdleInterrupt()
    {
        // If the car is still within range, the next Update sets cannonActive again and re-fires
        // the Activate trigger.
        cannonActive = false;
        fireAnim.SetBool("Idle", true);
    }
}
