/*
 * Counts down the projectile's lifetime, buffers collisions reported by physics, and on the next
 * Update resolves the single most relevant one into a hit. Player-fired shots deliver HitData to
 * the struck Hitable; enemy-fired shots damage the player when they strike an object tagged
 * "Player". After one hit, registeredHit blocks any further hits, and the projectile is either
 * destroyed or, depending on its flags, frozen in place and its colliders turned into triggers.
 * Other components can pause, reset or resume the lifetime countdown.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float maxLifetime = 10;
    [Tooltip("Set to false if something else is responsible for destruction of the projectile.")]
    public bool destroyOnHit = true;
    [Tooltip("Set to false if the projectile should keep moving after a hit. Meaningless if destroyOnHit set to true.")]
    public bool stopOnHit = true;
    public float damage;
    public bool playerFired;
    [Tooltip("For when we want to use something other than the hitable default hit particles.")]
    public Transform overrideHitParticles;
    [Tooltip("Effect for when the player is hit by the projectile.")]
    public Transform playerHitParticles;
    public bool gainsSidearmPositiveMultiplier;
    public bool colliderOffOnHit;
    [Tooltip("An override particle for when the player sword swipes this.")]
    public Transform counteredProjectileOverride;

    bool pauseCountdown;
    float currentLifetime;
    [HideInInspector]
    public bool registeredHit;
    /// <summary>
    /// OnCollisionEnter fills this list and the end of each Update empties it, so it only holds
    /// collisions since the previous frame.
    /// </summary>
    List<Collision> currentCollisions = new List<Collision>();

    protected Rigidbody rb;
    /// <summary>
    /// This reads rb, which is only assigned in Start.
    /// </summary>
    public Vector3 Velocity { get => rb.velocity; }

    // Start is called before the first frame update
    protected virtual void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // While the countdown is paused, currentLifetime keeps its value, so ResumeCountdown
        // continues from where it stopped.
        if (!pauseCountdown)
        {
            currentLifetime += Time.deltaTime;
            if (currentLifetime > maxLifetime)
            {
                Destroy(gameObject);
            }
        }

        if (!registeredHit)
        {
            Collision bestCollision = null;
            Hitable bestCollisionScript = null;
            Hitable hitable = null;
            // A value of -1 means nothing has been picked yet.
            int bestPriority = -1;
            
            foreach (Collision coll in currentCollisions)
            {
                if (coll == null || coll.collider == null || coll.collider.gameObject == null)
                    continue;

                hitable = coll.collider.gameObject.GetComponent<Hitable>();
                if (hitable != null)
                {
                    // Hitables outrank plain colliders. Among Hitables, only a strictly higher
                    // priority replaces the current pick, so ties keep the earlier collision.
                    if (bestCollisionScript == null || hitable.priority > bestPriority)
                    {
                        bestCollision = coll;
                        bestPriority = hitable.priority;
                        bestCollisionScript = hitable;
                    }
                }
                else if (bestCollision == null || bestPriority < 0) //Its no hitable, but we still want some reference to an enemy coll, first or changed.
                {
                    bestCollision = coll;
                    bestPriority = 0;
                }
            }

            if (bestCollision != null)
                RegisterHit(bestCollision, bestCollisionScript);
        }
        // The list is cleared even after a hit is registered, so it never grows across frames.
        currentCollisions.Clear();
    }

    protected void OnCollisionEnter(Collision other)
    {
        currentCollisions.Add(other);
    }

    void RegisterHit(Collision hit, Hitable hitable)
    {
        if (!registeredHit)
        {
            if (playerFired)
            {
                if (hitable != null && hitable.onHit != null)
                {
                    HitData data = new HitData(damage, hit.GetContact(0).point, transform.forward, gameObject, (overrideHitParticles == null) ? hitable.hitParticlesMainGun : overrideHitParticles);
                    data.weakpointHit = hitable.isWeakpoint;
                    // Only boosting multipliers apply, and only when this flag is on: damage 10
                    // with a multiplier of 1.5 becomes 15, while a multiplier of 0.5 leaves it at
                    // 10.
                    if (gainsSidearmPositiveMultiplier && hitable.sidearmDamageMultiplier > 1)
                        data.hitDamage = damage * hitable.sidearmDamageMultiplier;
                    hitable.onHit.Invoke(data);
                }
                else if (overrideHitParticles)
                {
                    Instantiate(overrideHitParticles, hit.GetContact(0).point, Quaternion.LookRotation(transform.forward));
                }
            }
            else
            {
                if (hit.gameObject.tag == "Player")
                {
                    // The direction points from the player toward the projectile.
                    Vector3 incomingDir = transform.position - hit.gameObject.transform.position;
                    if (playerHitParticles != null)
                    {
                        Player.Collision.DamagingHit(damage, incomingDir, hit.GetContact(0).point, playerHitParticles, false, false);
                    }
                    else
                        Player.Collision.DamagingHit(damage, incomingDir, false);
                }
                else if (overrideHitParticles)
                {
                    Instantiate(overrideHitParticles, hit.GetContact(0).point, Quaternion.LookRotation(transform.forward));
                }
            }

            registeredHit = true;
            if (destroyOnHit)
                Destroy(gameObject);
            else
            {
                if (stopOnHit)
                {
                    // The projectile snaps to the contact point and its body freezes. The
                    // detection mode is switched before isKinematic is set, because kinematic
                    // bodies only support the speculative continuous mode.
                    transform.position = hit.contacts[0].point;
                    rb.velocity = Vector3.zero;
                    rb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
                    rb.isKinematic = true;
                }

                if (colliderOffOnHit)
                {
                    List<Collider> colliders = new List<Collider>();
                    // The true argument includes inactive children. Triggers stop physical contact
                    // but still report trigger events.
                    transform.GetComponentsInChildren(true, colliders);
                    foreach (Collider c in colliders)
                    {
                        c.isTrigger = true;
                    }
                }
            }
        }
    }

    public void GotDestroyed()
    {
        Destroy(gameObject);
    }

    public void PauseCountdown()
    {
        pauseCountdown = true;
    }

    public void StopCountdown()
    {
        pauseCountdown = true;
        // Unlike PauseCountdown, this also resets the lifetime to zero, so a later ResumeCountdown
        // grants the full maxLifetime again.
        currentLifetime = 0;
    }

    public void ResumeCountdown()
    {
        pauseCountdown = false;
    }
}
