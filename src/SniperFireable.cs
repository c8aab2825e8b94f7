using UnityEngine;

public class SniperFireable : Fireable
{
	private const float MAX_RANGE = 2000;
	public float shotDamage = 25f;
	public float shotWidth = 0.12f;
	[Tooltip("Max angle away from target at which targeting laser will be on.")]
	public float targetingLaserOnAngle = 25f;
	public float minAlpha = 0.25f;
	public float maxAlpha = 0.45f;
	public Transform hitParticles;
	public Transform firePoint;
	[Tooltip("The things the shot is aiming for and will fire at.")]
	public LayerMask aimLayerMask;
	[Tooltip("The things a fired shot can hit.")]
	public LayerMask hitLayerMask;
	public AudioSource glareSource;
	public AudioClip sightedClip;
	public AudioClip flashClip;
	private Animator anim;
	private AudioSource fireSource;
	private HitscanLineRenderer lineRenderer;
	private float targetingAngle;
	private float lineLength;
	private RaycastHit[] hits = new RaycastHit[3];
	private GradientAlphaKey[] alphas = new GradientAlphaKey[3];
	private GradientColorKey[] colorKeys = new GradientColorKey[3];
	private int hitCount;
	private bool aboutToFire;
	private bool alreadySighted;
	public bool SightBlocked { get; protected set; }

	// Caches normal components and sets up the alpha keys based on preset values
	private void Awake()
    {
		anim = GetComponent<Animator>();
		fireSource = GetComponent<AudioSource>();
		lineRenderer = GetComponent<HitscanLineRenderer>();
		// The alpha keys stay at the minimum up to 85% of the line and then rise to the maximum at
		// the tip; TargetingGradient reuses the same key times.
		alphas = new[]
		{
			new GradientAlphaKey(minAlpha, 0.0f),
			new GradientAlphaKey(minAlpha, 0.85f),
			new GradientAlphaKey(maxAlpha, 1.0f)
		};
    }


	// Checks cast for if the player is sighted, then do targeting laser routine.
	private void FixedUpdate()
    {
		Vector3 sightRay = Player.CameraRig.transform.position - firePoint.position;
		// Sight is blocked when the first thing the ray reaches from the fire point to the camera
		// rig is on a layer outside aimLayerMask.
		hitCount = Physics.RaycastNonAlloc(firePoint.position, sightRay, hits, MAX_RANGE, hitLayerMask, QueryTriggerInteraction.Ignore);
		SortHits();
		if (hitCount > 0)
        {
			// OR-ing the layer bit into the mask leaves it unchanged only when that layer is
			// already part of aimLayerMask.
			SightBlocked = (aimLayerMask | (1 << hits[0].collider.gameObject.layer)) != aimLayerMask;
		}
        else
        {
			SightBlocked = false;
        }
		// This is the angle between the barrel and the player; the laser and the firing both
		// depend on it being within targetingLaserOnAngle.
		targetingAngle = Vector3.Angle(firePoint.forward, sightRay);

		// Has the player been seen yet?
		if (SightBlocked == false && alreadySighted == false && targetingAngle <= targetingLaserOnAngle)
        {
			anim.SetTrigger("FirstSighted");
			glareSource.clip = sightedClip;
			alreadySighted = true;
        }
		// The beam is traced only while no shot is pending, so a target can trigger the fire
		// animation only once per shot.
		if (targetingAngle <= targetingLaserOnAngle && FireCooldown == false && aboutToFire == false)
		{
			lineLength = MAX_RANGE;
			// Of the three nearest hits, the first one on an aim layer triggers the shot and cuts
			// the laser short at that point; otherwise the laser stops at the first hit or at
			// MAX_RANGE.
			hitCount = Physics.RaycastNonAlloc(firePoint.position, firePoint.forward, hits, MAX_RANGE, hitLayerMask, QueryTriggerInteraction.Ignore);
			SortHits();
			if (hitCount > 0)
			{
				lineLength = hits[0].distance;
                for (int i = 0; i < hitCount; i++)
                {
					if ((aimLayerMask | (1 << hits[i].collider.gameObject.layer)) == aimLayerMask)
					{
						aboutToFire = true;
						glareSource.clip = flashClip;
						anim.SetTrigger(animationTrigger);
						lineLength = hits[i].distance;
						break;
					}
				}
			}				
			lineRenderer.ShowLine(firePoint.position, firePoint.position + firePoint.forward * lineLength, lineRenderer.duration, TargetingGradient());
		}
	}

	// Orders the first hitCount entries of hits by distance, nearest first.
	private void SortHits()
	{
		for (int i = 1; i < hitCount; i++)
		{
			RaycastHit key = hits[i];
			int j = i - 1;
			while (j >= 0 && hits[j].distance > key.distance)
			{
				hits[j + 1] = hits[j];
				j--;
			}
			hits[j + 1] = key;
		}
	}

	// Tells us if the Sniper is ready to fire.
	public override bool ReadyToFire()
    {
		if (Time.time >= nextFire)
        {
			nextFire = Time.time + fireRate;
			return true;
        }
		return false;
    }

	// Called by the boss to trigger a fire event. Bypasses the rest of the cooldown.
	public void FireSniper()
    {
		// Calling Fire directly skips ReadyToFire; Fire then resets nextFire and clears
		// aboutToFire.
		Fire(fireSource, Vector3.zero);
	}

	// Plays sound and fires a projectile.
	public override void Fire(AudioSource source, Vector3 movementVelocity)
	{
		base.Fire(source, movementVelocity);

		// The sphere cast fills at most three hits. Hitables reached before the player are all
		// damaged, and the player stops the shot.
		hitCount = Physics.SphereCastNonAlloc(firePoint.position, shotWidth, firePoint.forward, hits, MAX_RANGE, hitLayerMask, QueryTriggerInteraction.Ignore);
		if (hitCount > 0)
		{
			for (int i = 0; i < hitCount; i++)
			{
				if (hits[i].collider.gameObject.tag == "Player")
				{
					// The direction points from the hit back toward the sniper.
					Player.Collision.DamagingHit(shotDamage, firePoint.position - hits[i].point, hits[i].point, hitParticles);
					break;
				}
				else
				{
					Hitable hitable = hits[i].collider.gameObject.GetComponent<Hitable>();
					if (hitable != null)
					{
						if (hitable.onHit != null)
						{
							hitable.onHit.Invoke(new HitData(shotDamage, hits[i].point, firePoint.position - hits[i].point, gameObject, hitParticles, hits[i].normal));
						}
					}
				}
			}
		}
		nextFire = Time.time + fireRate;
		aboutToFire = false;
	}

	// Setup a gradient for the laser that changes depending how close the player is to being targeted.
	private Gradient TargetingGradient()
    {
		// This uses a strict less-than, so at exactly the lock angle the laser shows the miss
		// gradient even though FixedUpdate still draws it.
		if (targetingAngle < targetingLaserOnAngle)
        {
			// Lerping gradients doesn't work out of the box. So we lerp a color using a reverse ratio of current angle to lock on angle.
			// Then we create a new gradient using that color where it would have been, and do it again for both start and end gradients.
			Color start = Color.Lerp(lineRenderer.missGrad.colorKeys[0].color, lineRenderer.hitGrad.colorKeys[0].color, 1f - targetingAngle / targetingLaserOnAngle);
			Color end = Color.Lerp(lineRenderer.missGrad.colorKeys[lineRenderer.missGrad.colorKeys.Length - 1].color, lineRenderer.hitGrad.colorKeys[lineRenderer.hitGrad.colorKeys.Length - 1].color, 1f - targetingAngle / targetingLaserOnAngle);
			colorKeys = new[]
			{
				new GradientColorKey(start, 0.0f),
				new GradientColorKey(start, 0.85f),
				new GradientColorKey(end, 1.0f)
			};
			Gradient fullGradient = new Gradient();
			fullGradient.SetKeys(colorKeys, alphas);
			return fullGradient;
        }
        else
        {
			return lineRenderer.missGrad;
		}
    }
}
