/*
 * Deals trigger-based beam damage in one of two modes, chosen by playerFired. A player beam tracks
 * Hitable colliders, and on each tick every onHit handler gets its damage ratio minus what it
 * already received that tick, so a handler reached through several colliders ends up with the
 * largest ratio once. An enemy beam tracks colliders tagged Player or Hand and applies 1 damage to
 * the player per tick. Player ticks run on unscaled time scaled by Slomo.FiringSpeed and stop
 * while timeScale is zero; enemy ticks use scaled time.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeamDamage : MonoBehaviour
{
    public float damageperSecond = 20;
    [Tooltip("Player beams are designed to be less effective on weak points due to ease of the weapon to target them.")]
    public float weakPointExponent = 1f;
    public bool playerFired;
    public bool fromSidearm;
    public AudioSource gotHitAudio;

    [Header("Hit Effects")]
    public Transform hitPrefab;
    public float hitEffectFrequency;

    public bool isSwordBeam;

    /// <summary>
    /// Per-tick record of the largest damage ratio each handler key has received, cleared at the
    /// start of every tick.
    /// </summary>
    Dictionary<string, float> alreadyDamaged = new Dictionary<string, float>();
	List<Collider> beingHit = new List<Collider>();
    Collider ourCollider;
	float damageInterval;
	float nextDamageTick;
    float nextHitEffect;
    HitData beamHitData;

    void OnDisable() {
        //Clear the list of colliders being hit.
        beingHit.Clear();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Seconds between ticks: 20 per second gives 0.05 s. A value of zero gives an infinite
        // interval, so no further tick comes.
        damageInterval = 1f/damageperSecond;
        ourCollider = GetComponent<Collider>();
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed every frame, so changes to damageperSecond apply at the next tick.
        damageInterval = 1f / damageperSecond;

        if (!ourCollider.enabled) {
            beingHit.Clear();
        }

        if (TimeForDamage()) {
            alreadyDamaged.Clear();
            List<Collider> removeColliders = new List<Collider>();
            foreach (Collider bh in beingHit) {
                //If we have moved away from the collider, or it was disabled.
                if (bh == null || !bh.enabled) {
                    removeColliders.Add(bh);
                }
                else if (playerFired) {
                    Hitable bhHitable = bh.gameObject.GetComponent<Hitable>();
                    if (bhHitable != null && bhHitable.onHit != null) {
                        // Unlike in ArcBeam, a missing persistent target still yields a key, the
                        // method name alone.
                        string methodName = bhHitable.onHit.GetPersistentMethodName(0);
                        var bhHitableTarget = bhHitable.onHit.GetPersistentTarget(0);
                        if (bhHitableTarget != null) {
                            methodName += bhHitableTarget.GetInstanceID();
                        }
                        
                        float prevDamage = DamageAlreadyTaken(methodName);
                        float newDamage = RegisterHit(bh, bhHitable, prevDamage);
                        // Two colliders on one handler: a ratio of 1 first deals 1 and stores 1,
                        // then a ratio of 2 deals 2 - 1 = 1 and stores 2. The handler ends with
                        // the larger ratio, not the sum.
                        if (newDamage > prevDamage) {
                            if (alreadyDamaged.ContainsKey(methodName)) {
                                alreadyDamaged[methodName] = newDamage;
                            } else {
                                alreadyDamaged.Add(methodName, newDamage);
                            }
                        }
                    }
                }
                else if (bh.gameObject.tag == "Player" || bh.gameObject.tag == "Hand") {
                    // Holds the offset from the collider to the beam, not a world point, and is
                    // passed as the second argument of DamagingHit.
                    Vector3 hitPoint = transform.position - bh.gameObject.transform.position;
                    Player.Collision.DamagingHit(1f, hitPoint, false);
                    // Leaving the loop here damages the player once per tick even when both Player
                    // and Hand colliders are tracked; colliders later in the list are not checked
                    // for removal this tick.
                    break;
                }
            }
            foreach (Collider rc in removeColliders) {
                beingHit.Remove(rc);
            }

            // Player beams tick in unscaled time shortened by Slomo.FiringSpeed: an interval of
            // 0.05 at a speed of 2 gives 0.025 s.
            nextDamageTick = playerFired ? Time.unscaledTime + (damageInterval/Slomo.FiringSpeed) : Time.time + damageInterval;
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (playerFired) {
            Hitable otherHitable = other.gameObject.GetComponent<Hitable>();
            if (otherHitable != null && otherHitable.onHit != null && !beingHit.Contains(other)) {
                beingHit.Add(other);
            } 
        }
        else {
            if (other.gameObject.tag == "Player" || other.gameObject.tag == "Hand") {
                if (!beingHit.Contains(other)) {
                    // The hit sound starts only when the first player collider enters an empty
                    // list.
                    if (beingHit.Count == 0 && gotHitAudio != null && !gotHitAudio.isPlaying) {
                        gotHitAudio.Play();
                    }
                    beingHit.Add(other);
                }
            }
        }
    }
    private void OnTriggerExit(Collider other) {
        if (beingHit.Contains(other)) {
            beingHit.Remove(other);
        }
    }

    bool TimeForDamage() {
        if (playerFired) {
            return Time.timeScale > 0 && Time.unscaledTime >= nextDamageTick;
        }
        return Time.time >= nextDamageTick;
    }

    float DamageAlreadyTaken(string expectedKey) {
        float damageReceived;
        if (alreadyDamaged.TryGetValue(expectedKey, out damageReceived)) {
            return damageReceived;
        }

        return 0f;
    }

    float RegisterHit(Collider hit, Hitable hitable, float damageAlready) {
        if (playerFired && hitable != null && hitable.onHit != null && hitable.gameObject.tag != "RoadChunk") {
            float damageRatio = 1f;
            // The damage per hit is this ratio, which is 1 unless the beam comes from a sidearm;
            // damageperSecond only sets how often ticks come. Above 1 the multiplier is raised to
            // weakPointExponent, so 4 with an exponent of 0.5 gives 2; at or below 1 it is used as
            // is.
            if (fromSidearm) {
                //Sidearm should be slightly less accurate versus the beams ability to curve itself to contact a weak point 
                //with some leniency.
                if (hitable.sidearmDamageMultiplier > 1f) {
                    damageRatio = Mathf.Pow(hitable.sidearmDamageMultiplier, weakPointExponent);
                }
                else {
                    damageRatio = hitable.sidearmDamageMultiplier;
                }
            }

            if (damageRatio > damageAlready) {
                Vector3 hitPoint = hit.ClosestPoint(transform.position);

                Transform hitEffect = null;
                // Hit effects are throttled in scaled time across all targets, and a frequency of
                // 0 turns them off.
                if (hitPrefab != null && hitEffectFrequency > 0 && Time.time >= nextHitEffect) {
                    hitEffect = hitPrefab;
                    nextHitEffect = Time.time + hitEffectFrequency;
                }

                //Damage is multiplied by weakpoint properties of the hitable
                beamHitData = new HitData(damageRatio - damageAlready, hitPoint, transform.forward, gameObject, hitEffect);
                beamHitData.weakpointHit = hitable.isWeakpoint;
                beamHitData.swordHit = isSwordBeam;
                hitable.onHit.Invoke(beamHitData);

                // Returning the ratio dealt lets Update store it; returning the unchanged previous
                // value means nothing was dealt.
                return damageRatio;
            }
        }
        return damageAlready;
    }
}
