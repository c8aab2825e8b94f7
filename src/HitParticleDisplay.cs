/*
 * Spawns a hit particle effect at the hit location, parented to this object, using the override
 * prefab instead of the one carried in the hit data.
 */
using UnityEngine;

public class HitParticleDisplay : MonoBehaviour
{
    public Transform overrideParticleEffct;
    [Tooltip("Whether to use the hit direction or the hit normal to determine particle effect rotation.")]
    public bool useHitNormal = false;

    public void GotHit(HitData hitData)
    {
        // With the hit normal, the effect's up axis is aligned to the surface normal; otherwise
        // its forward axis follows the hit direction.
        Quaternion particleDir = useHitNormal ? Quaternion.FromToRotation(Vector3.up, hitData.hitNormal) : Quaternion.LookRotation(hitData.hitDirection, hitData.hitUp);
        if (overrideParticleEffct != null)
            Instantiate(overrideParticleEffct, hitData.hitLocation, particleDir, transform);
        else if (hitData.hitParticles)
            Instantiate(hitData.hitParticles, hitData.hitLocation, particleDir, transform);
    }
}
