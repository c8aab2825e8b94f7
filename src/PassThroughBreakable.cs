/*
 * A breakable that takes hits normally while it has hit points left, with an optional particle
 * override. Once it is at zero, every further hit goes to passThroughHit instead.
 */
using UnityEngine;

public class PassThroughBreakable : Breakable
{
	[Tooltip("The pass through hit events to run when the broken passthrough breakable is hit.")]
	public HitEvent passThroughHit;
	[Tooltip("If included, will use this particle prefab over the default when not passing through the hit.")]
	public Transform hitParticleOverride;

	protected override void Start()
    {
		base.Start();
    }

    public override void GotHit(HitData hitData)
    {
		if (HitPoints > 0)
        {
			if (hitParticleOverride != null)
            {
				// Changes the caller's HitData object itself.
				hitData.hitParticles = hitParticleOverride;
            }
			base.GotHit(hitData);
        }
        else
        {
			if (passThroughHit != null)
            {
				passThroughHit.Invoke(hitData);
            }
        }
    }

	public override void GotDestroyed()
    {
		base.GotDestroyed();
    }
}
