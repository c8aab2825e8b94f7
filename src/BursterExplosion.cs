/*
 * Applies one burst of area damage. It overlaps a sphere and invokes each Hitable's onHit once per
 * handler key, passing damage and the direction toward the centre. A Player-tagged collider
 * without a Hitable instead receives playerDamage.
 */
using System.Collections.Generic;
using UnityEngine;

public class BursterExplosion : MonoBehaviour {
    public float explosionRadius = 5f;
    /// <summary>
    /// Percentage of damage dealt to player on a self hit.
    /// </summary>
    [Tooltip("Percentage of damage dealt to player on a self hit.")]
    public float playerDamage;
    public float damage = 15f;
    public LayerMask hitMask;
    /// <summary>
    /// Fixed buffer, so at most 25 colliders are considered per explosion.
    /// </summary>
    Collider[] hits = new Collider[25];
    /// <summary>
    /// Never reset, so repeat Explode calls on one instance skip the player.
    /// </summary>
    bool alreadyHitPlayer;
    /// <summary>
    /// Static, so it is shared by all explosions, and each Explode clears it first.
    /// </summary>
    static List<string> alreadyDamaged = new List<string>();
    HitData hitData;

    public void Explode(float modifiedDamage) {
        // The new damage value stays in place for later calls made without an argument.
        damage = modifiedDamage;
        Explode();
    }

    public void Explode() {
        int hitsFound = Physics.OverlapSphereNonAlloc(transform.position, explosionRadius, hits, hitMask, QueryTriggerInteraction.Ignore);
        alreadyDamaged.Clear();
        for (int h = 0; h < hitsFound; h++) {
            Hitable otherHitable = hits[h].gameObject.GetComponent<Hitable>();
            if (otherHitable != null && otherHitable.onHit != null) {
                string methodName = otherHitable.onHit.GetPersistentMethodName(0);
                var objectTarget = otherHitable.onHit.GetPersistentTarget(0);
                if (objectTarget != null) {
                    methodName += objectTarget.GetInstanceID();
                }
                if (!alreadyDamaged.Contains(methodName)) {
                    hitData = new HitData(damage, hits[h].transform.position, transform.position - hits[h].transform.position, gameObject, null);
                    otherHitable.onHit.Invoke(hitData);
                    alreadyDamaged.Add(methodName);
                }
            }
            else if (hits[h].gameObject.tag == "Player" && !alreadyHitPlayer) {
                alreadyHitPlayer = true;
                Player.Collision.DamagingHit(playerDamage, transform.position - hits[h].transform.position, false);
            }
        }
    }
}
