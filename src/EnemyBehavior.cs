/*
 * Tracks an enemy's hit points and processes incoming hits and damage. All damage passes through
 * the HitPoints setter, which clamps the value at maxHitPoints and calls GotDestroyed the first
 * time it reaches zero. While every armor shell piece is active, hits and damage are ignored,
 * although hit particles still spawn. A killing hit also updates achievements, credits the hit
 * source's KillTracker and notifies slow motion.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyBehavior : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The maximum amount of health the enemy has.")]
    private float maxHitPoints = 25;

    [Tooltip("The enemy cannot be damaged until at least one shell piece is inactive. Prevents things like flak from damaging through armor shell.")]
    public GameObject[] armorShellPieces;

    [Header("On Destruction")]
    [SerializeField]
    [Tooltip("The actions that occur when this unit is destroyed.")]
    public UnityEvent onDestroyed;

    protected bool destroyed;
    protected float currentHitPoints;

    public float HitPoints
    {
        get
        {
            return currentHitPoints;
        }
        // The value is stored first and then clamped; for example, with a maximum of 25, setting
        // 30 leaves 25. The clamped case returns before the death check.
        set
        {
            currentHitPoints = value;
            if (currentHitPoints > maxHitPoints)
            {
                currentHitPoints = maxHitPoints;
                return;
            }
            // The destroyed flag latches, so later sets at or below zero do not call GotDestroyed
            // again.
            if (currentHitPoints <= 0 &&
                !destroyed)
            {
                destroyed = true;
                GotDestroyed();
            }
        }
    }

    public virtual void Start()
    {
        HitPoints = maxHitPoints;
    }

    public virtual void GotHit(HitData hitData)
    {
        // Requiring HitPoints above zero stops further hits on a dead enemy from repeating the
        // kill bookkeeping.
        if (HitPoints > 0 && !ShellIntact())
        {
            HitPoints -= hitData.hitDamage;
            if (HitPoints <= 0f)
            {
                if (hitData.weakpointHit)
                {
                    AchievementManager.IncrementAchievement("weakpoint100");
                }
                if (hitData.swordHit)
                {
                    AchievementManager.Unlock("saberkill");
                }
                // hitSource is dereferenced here, so every hit that kills must carry a source
                // object.
                KillTracker hitTracker = hitData.hitSource.GetComponent<KillTracker>();
                if (hitTracker != null)
                {
                    hitTracker.GotKill();
                }
                if (Slomo.State == SlowMotionState.Slow || Slomo.State == SlowMotionState.Slowing)
                {
                    Slomo.GotRushKill();
                }
            }
        }
        if (hitData.hitParticles)
        {
            // While the enemy is alive, or when alwaysSticky is set, particles are parented to the
            // enemy and move with it. On a killing hit they are left unparented in the world.
            if (HitPoints > 0f || hitData.alwaysSticky)
            {
                Instantiate(hitData.hitParticles, hitData.hitLocation, Quaternion.LookRotation(hitData.hitDirection, hitData.hitUp), transform);
            }
            else
            {
                Instantiate(hitData.hitParticles, hitData.hitLocation, Quaternion.LookRotation(hitData.hitDirection, hitData.hitUp));
            }
        }
    }

    public virtual void TookDamage(float damage)
    {
        if (HitPoints > 0 && !ShellIntact())
        {
            HitPoints -= damage;
        }
    }

    public virtual void GotDestroyed()
    {
        // The value is written straight to the field, bypassing the setter, so any negative
        // overshoot becomes exactly zero without re-entering the death check.
        currentHitPoints = 0;
        if (onDestroyed != null)
        {
            onDestroyed.Invoke();
        }
    }

    protected bool ShellIntact()
    {
        // An empty array means there is no shell, so damage is never blocked. With three pieces of
        // which one is inactive, the shell counts as broken.
        if (armorShellPieces.Length == 0)
        {
            return false;
        }
        else
        {
            foreach (GameObject piece in armorShellPieces)
            {
                if (!piece.activeSelf)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
