/*
 * Multiplies the explosionDamage of any Grenade whose rigidbody enters this trigger.
 */
using UnityEngine;

public class GrenadeBooster : MonoBehaviour
{
    public float damageMultiplier = 5f;

    private Grenade otherGrenade;

    private void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            otherGrenade = other.attachedRigidbody.gameObject.GetComponent<Grenade>();
            if (otherGrenade != null)
            {
                // Applies on every entry, e.g. 50 becomes 250, then 1250 on a second entry.
                otherGrenade.explosionDamage *= damageMultiplier;
            }
        }
    }
}
