/*
 * Applies area damage from a burst to every Hitable within radius, and later bursts only add
 * damage beyond the largest amount a target already took from this component. Targets are keyed by
 * their onHit event's first persistent method name plus that listener's target instance ID, so
 * several colliders wired to the same handler count as one target. The component's own trigger
 * destroys any Projectile that enters it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Flak : MonoBehaviour
{
    public float radius = 3;
    Dictionary<string, float> alreadyDamaged = new Dictionary<string, float>();
    HitData hitData;
    Collider[] hits = new Collider[10];
    Hitable hitable;

    public void Burst(Vector3 origin, float damage, LayerMask mask)
    {
        System.Array.Clear(hits, 0, hits.Length);
        // The buffer holds 10 entries, so one burst reaches at most 10 colliders, and trigger
        // colliders are ignored.
        if (Physics.OverlapSphereNonAlloc(origin, radius, hits, mask, QueryTriggerInteraction.Ignore) > 0)
        {
            // The whole buffer is walked; it is cleared before each burst, so entries beyond this
            // burst's count are null and skipped.
            foreach (Collider collider in hits)
            {
                if (collider == null)
                    continue;

                hitable = collider.gameObject.GetComponent<Hitable>();
                if (hitable != null && hitable.onHit != null)
                {
                    string expectedKey = hitable.onHit.GetPersistentMethodName(0);
                    UnityEngine.Object target = hitable.onHit.GetPersistentTarget(0);
                    if (target != null)
                    {
                        expectedKey += target.GetInstanceID();

                        // Multipliers above 1 are clamped to 1, so a multiplier can lower flak
                        // damage but never raise it.
                        float actualDamage = damage * (hitable.sidearmDamageMultiplier > 1 ? 1 : hitable.sidearmDamageMultiplier);
                        float repeatDamage = DamageAlreadyTaken(expectedKey);
                        // Example: a first burst of 10 delivers 10 and records 10; a later burst
                        // of 15 delivers 5 and records 15; a later burst of 8 delivers nothing.
                        if (actualDamage > repeatDamage)
                        {
                            hitData = new HitData(actualDamage - repeatDamage, collider.transform.position, origin - collider.transform.position, gameObject, null);
                            hitable.onHit.Invoke(hitData);

                            if (alreadyDamaged.ContainsKey(expectedKey))
                            {
                                alreadyDamaged[expectedKey] = actualDamage;
                            }
                            else
                                alreadyDamaged.Add(expectedKey, actualDamage);
                        }
                    }
                }
            }
        }
    }

    float DamageAlreadyTaken(string expectedKey)
    {
        if (alreadyDamaged.TryGetValue(expectedKey, out float result))
        {
            return result;
        }
        else
            return 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        Projectile proj = other.gameObject.GetComponent<Projectile>();
        if (proj != null)
        {
            proj.GotDestroyed();
        }
    }
}
