/*
 * A trigger zone that destroys enemy-fired projectiles entering it, can spawn a deflected copy
 * sent back the other way, and notifies listeners through the static projectileBlocked delegate.
 */
using UnityEngine;

public class ProjectileDestroyArea : MonoBehaviour
{
    public delegate void OnProjectileBlocked(Projectile projectile);
    public static OnProjectileBlocked projectileBlocked;

    public Transform destroyedProjectileEffect;
    public float deflectedForceMultiplier = 2;

    void OnTriggerEnter(Collider other)
    {
        Projectile proj = null;
        // It checks the rigidbody's object first, so projectiles whose colliders sit on child
        // objects are still found.
        if (other.attachedRigidbody != null)
        {
            proj = other.attachedRigidbody.gameObject.GetComponent<Projectile>();
        }
        else
            proj = other.gameObject.GetComponent<Projectile>();

        if (proj != null && !proj.playerFired)
        {
            //Deflection:
            if (proj.counteredProjectileOverride != null)
            {
                Rigidbody deflectedProj = Instantiate(proj.counteredProjectileOverride, proj.transform.position, Quaternion.LookRotation(-proj.transform.forward, transform.up)).GetComponent<Rigidbody>();
                if (deflectedProj != null)
                {
                    // Example: a velocity of (0,0,-20), a mover facing (0,0,1), mass 1 and speed
                    // 30 give (0,0,50); the default multiplier of 2 doubles this to an impulse of
                    // (0,0,100).
                    Vector3 deflectedVelocity = -proj.Velocity + Player.Mover.transform.forward * (deflectedProj.mass * Player.Follower.speed);
                    deflectedVelocity *= deflectedForceMultiplier;
                    deflectedProj.AddForce(deflectedVelocity, ForceMode.Impulse);
                }

                AchievementManager.Unlock("saberdeflect");
            }

            Instantiate(destroyedProjectileEffect, proj.transform.position, Quaternion.LookRotation(proj.transform.forward, transform.up), transform.parent);
            projectileBlocked?.Invoke(proj);
            // Destroy only takes effect later in the frame, so this flag stops the projectile's
            // Update from registering a buffered hit first.
            proj.registeredHit = true;
            proj.GotDestroyed();
        }
    }
}
