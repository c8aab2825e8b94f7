/*
 * A beam that damages Hitable objects it overlaps at fixed intervals and bounces off rail walls.
 * OnTriggerEnter and OnTriggerExit keep the beingHit list. Whenever nextDamageTick has passed,
 * Update walks that list, drops destroyed or disabled colliders, and calls RegisterHit once per
 * onHit handler. The handler key is its first persistent method name plus its target's instance
 * ID, so several colliders that feed one handler take only one tick of damage. FixedUpdate
 * raycasts sideways and forward against railLayers and reflects the Rigidbody velocity through
 * WallReflect.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArcBeam : MonoBehaviour {
    public float damageperSecond = 20f;
    public float damageInterval = 0.05f;
    [Tooltip("Only shows particle effects for damage every nth tick.")]
    public int damageTicksPerHitEffect = 3;
    public AudioClip wallReflectSound;
    public Transform hitEffectPrefab;

    const float RAIL_COLLISION_DIST = 1.5f;

    float damagePerTick;
    float nextDamageTick;
    int damageTicks;
    float nextDirectionChangeAllowed;
    float nextReflectSound;
    List<string> alreadyDamaged = new List<string>();
    List<Collider> beingHit = new List<Collider>();
    /// <summary>
    /// Bit mask that selects only layer 13, the layer both wall raycasts test against.
    /// </summary>
    LayerMask railLayers = 1 << 13;
    Rigidbody rb;
    AudioSource source;
    HitData hitData;
    SoundFXRandomizer randomSounds;
    Transform usedHitEffect;

    void Awake() {
        rb = GetComponent<Rigidbody>();
        source = GetComponent<AudioSource>();
        randomSounds = GetComponent<SoundFXRandomizer>();
    }

    void Start() {
        // With the defaults of 20 per second and a 0.05 s interval, each tick deals 1 damage,
        // twenty ticks a second.
        damagePerTick = damageperSecond * damageInterval;
    }

    // Update is called once per frame
    void Update() {
        if (Time.time >= nextDamageTick) {
            alreadyDamaged.Clear();
            // Removals are gathered and applied after the loop, because removing from a List while
            // a foreach walks it throws.
            List<Collider> removeColliders = new List<Collider>();
            foreach (Collider bh in beingHit) {
                //If we have moved away from the collider, or it was disabled.
                if (bh == null || !bh.enabled) {
                    removeColliders.Add(bh);
                    continue;
                }
                Hitable bhHitable = bh.gameObject.GetComponent<Hitable>();
                if (bhHitable != null && bhHitable.onHit != null) {
                    string methodName = bhHitable.onHit.GetPersistentMethodName(0);
                    var bhHitableTarget = bhHitable.onHit.GetPersistentTarget(0);
                    // A handler with no persistent target gives no key, so its collider is skipped
                    // and never damaged.
                    if (bhHitableTarget != null) {
                        methodName += bhHitableTarget.GetInstanceID();
                        if (!alreadyDamaged.Contains(methodName)) {
                            RegisterHit(bh, bhHitable);
                            alreadyDamaged.Add(methodName);
                            // The tick timer only moves forward when a hit lands, so with nothing
                            // damageable in range the list is rescanned every frame.
                            nextDamageTick = Time.time + damageInterval;
                        }
                    }
                }
            }

            foreach (Collider rc in removeColliders) {
                beingHit.Remove(rc);
            }
        }
    }

    void FixedUpdate() {
        //Colliders have no memory of movement so we will use raycasts to detect if we are colliding with the rail walls.
        //This will allow the beam to bounce off and change directions.
        if (Time.time > nextDirectionChangeAllowed) {
            RaycastHit hit;

            // Picks the side of the player's right axis the beam is moving toward; a velocity
            // along +right gives a positive dot product, so the ray points right.
            Vector3 checkDir = Vector3.Dot(rb.velocity, Player.Mover.transform.right) > 0 ? Player.Mover.transform.right : -Player.Mover.transform.right;
            // The sideways ray takes precedence, and the forward ray is cast only when it misses.
            if (Physics.Raycast(transform.position, checkDir, out hit, RAIL_COLLISION_DIST, railLayers)) {
                WallReflect(hit);
            } else if (Physics.Raycast(transform.position, transform.forward, out hit, RAIL_COLLISION_DIST, railLayers)) {
                WallReflect(hit);
            }
        }
    }

    void OnTriggerEnter(Collider other) {
        Hitable otherHitable = other.gameObject.GetComponent<Hitable>();
        if (otherHitable != null && otherHitable.onHit != null && other.gameObject.tag != "RoadChunk" && !beingHit.Contains(other) && other.gameObject.tag != "Traffic") {
            beingHit.Add(other);
        }
    }

    void OnTriggerExit(Collider other) {
        Hitable otherHitable = other.gameObject.GetComponent<Hitable>();
        if (otherHitable != null && otherHitable.onHit != null && beingHit.Contains(other)) {
            beingHit.Remove(other);
        }
    }

    void RegisterHit(Collider hit, Hitable hitable) {
        if (hitable != null && hitable.onHit != null && hitable.gameObject.tag != "RoadChunk" && hitable.gameObject.tag != "Traffic") {
            Vector3 hitPoint = hit.ClosestPoint(transform.position);
            if (randomSounds != null) {
                randomSounds.PlayRandomClip(false);
            }

            // One tick in damageTicksPerHitEffect carries the hit prefab: with 3, ticks 0, 3 and 6
            // show effects. The counter is shared by all targets, and the setting must be nonzero
            // because % 0 throws.
            if (damageTicks % damageTicksPerHitEffect == 0) {
                usedHitEffect = hitEffectPrefab;
            }
            else {
                usedHitEffect = null;
            }
            damageTicks++;

            hitData = new HitData(damagePerTick, hitPoint, transform.forward, gameObject, usedHitEffect);
            hitable.onHit.Invoke(hitData);
        }
    }

    void WallReflect(RaycastHit hitInfo) {
        Vector3 bounceVector = Vector3.Reflect(rb.velocity, hitInfo.normal);
        // Only the horizontal part of the reflection is kept, and the vertical speed stays as it
        // was even when the wall normal is tilted; for example, a velocity of (4,1,0) against a
        // normal of (-1,0,0) becomes (-4,1,0).
        bounceVector = new Vector3(bounceVector.x, rb.velocity.y, bounceVector.z);
        rb.velocity = bounceVector;
        transform.rotation = Quaternion.LookRotation(bounceVector, transform.up);

        // The 0.1 s lockout stops FixedUpdate from reflecting again on the next steps while the
        // beam is still within 1.5 units of the same wall.
        nextDirectionChangeAllowed = Time.time + 0.1f;
        if (Time.time > nextReflectSound) {
            source.PlayOneShot(wallReflectSound);
            // Reflect sounds are spaced by the clip's length so they do not overlap.
            nextReflectSound = wallReflectSound.length + Time.time;
        }
    }
}
