/*
 * Locks the harasser's turret fire at Start until its follower is within unlockFireDistance ahead
 * of the player along the path. Tread-destroyed notices are passed on to every HarasserMovement on
 * the same object.
 */
using UnityEngine;

public class HarasserBehavior : EnemyBehavior
{
    public Follower follower;

    public TurretFireControl harasserFireControl;
    [Tooltip("Harasser waits to fire until it is inside this distance.")]
    public float unlockFireDistance = 300;

    HarasserMovement[] movers;

    public override void Start()
    {
        base.Start();
        movers = GetComponents<HarasserMovement>();

        harasserFireControl.FireLocked = true;
    }

    void Update()
    {
        // The gap is negative when the harasser is behind the player, so that also unlocks fire.
        // Nothing here locks it again.
        if (follower.DistanceOnPath - Player.DistanceOnPath <= unlockFireDistance)
        {
            harasserFireControl.FireLocked = false;
        }
    }
    
    public override void GotHit(HitData hitData)
    {
        base.GotHit(hitData);
    }

    public override void TookDamage(float damage)
    {
        base.TookDamage(damage);
    }

    public override void GotDestroyed()
    {
        base.GotDestroyed();
    }

    public void TreadDestroyed()
    {
        foreach (HarasserMovement hM in movers)
        {
            hM.TreadDestroyed();
        }
    }
}
