using UnityEngine;

// Damages player when calls to TriggerDamage are made.
public class TriggerPlayerDamage : MonoBehaviour
{
    // Eventing callback.
    public void TriggerDamage(float damage)
    {
        // Damage is applied straight along the bike's forward direction.
        TriggerDamage(damage, Player.Bike.transform.forward);
    }

    // Applies damage with direction.
    public void TriggerDamage(float damage, Vector3 dir)
    {
        Player.Collision.DamagingHit(damage, dir, false);
    }
}
