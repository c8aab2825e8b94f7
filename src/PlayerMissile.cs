using UnityEngine;

public class PlayerMissile : MonoBehaviour
{

	/// <summary>
	/// Effect to render once missile self-destructs.
	/// </summary>
	public Transform explosionPrefab;
	/// <summary>
	/// Animator to toggle the flame on the rear of the missile.
	/// </summary>
	public Animator exhaustAnim;
	/// <summary>
	/// Tooltip: Max force that the rocket can exert once engaged.
	/// </summary>
	[Tooltip("Max force that the rocket can exert once engaged.")]
	public float rocketFullForce = 0.078f;
	/// <summary>
	/// How effectively the missile adjusts its direction toward the target.
	/// </summary>
	public float aimSpeed = 20;
	/// <summary>
	/// Like the doomsday clock, the missile will self destruct after this many seconds.
	/// </summary>
	public float maxDuration = 5f;
	/// <summary>
	/// Maximum range away from the target before detonating.
	/// </summary>
	public float explodeProximity = 5f;
	Animator missileAnim;
	ParticleSystem launchSmoke;
	Rigidbody rb;
	bool exploded = false;
	float normalizedForce;
	float expiredDuration = 0;
	bool initialized;
	Transform lockedTarget;

	void Start()
	{
		// FireZeMissile may run before Start on the same frame it is spawned, so initialization is
		// guarded to run only once.
		if(!initialized)
			Init();
	}

	void Init()
	{
		initialized = true;
		rb = GetComponent<Rigidbody>();
		launchSmoke = GetComponentInChildren<ParticleSystem>();
		// Divides by the fixed step squared so the per-step force does not depend on the physics
		// rate. With a 0.02 step, 0.078 / 0.0004 gives 195.
		normalizedForce = rocketFullForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
	}

	void Update()
	{
		// Rotate towards the locked target
		if (lockedTarget != null)
		{
			Quaternion lookRotation = Quaternion.LookRotation((lockedTarget.position - transform.position));
			// Jump to rotation when nearly aligned
			if (Quaternion.Angle(lookRotation, transform.rotation) < 5)
			{
				transform.rotation = lookRotation;
			}
			else
				transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, Time.fixedDeltaTime * aimSpeed);
		}

		// Kaboom!
		expiredDuration += Time.deltaTime;
		if (expiredDuration >= maxDuration)
		{
			Explode();
		}
	}

	void FixedUpdate()
	{
		if (!exploded)
		{
			// If there's a locked target - test for proximity detonation
			if (lockedTarget != null)
			{
				// Compares squared distances, so with a proximity of 5 the missile detonates
				// inside 25 squared units.
				if ((lockedTarget.position - transform.position).sqrMagnitude < (explodeProximity * explodeProximity))
				{
					Explode();
				}
			}
			exhaustAnim.SetTrigger("EngageThrust");
			rb.AddForce(transform.forward * normalizedForce);
		}
	}

	/// <summary>
	/// Start with target, launch velocity and let it rip.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="velocityAtRelease">Velocity at release.</param>
	public void FireZeMissile(Transform target, Vector3 velocityAtRelease)
	{
		if(!initialized)
			Init();
		lockedTarget = target;
		rb.velocity = velocityAtRelease;
		launchSmoke.Play();
	}

	/// <summary>
	/// When hitting something, just explode.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnCollisionEnter(Collision other)
	{
		if (!exploded)
			Explode();
	}

	/// <summary>
	/// Destroys itself, creates explosion effect and plays explosion audio.
	/// </summary>
	void Explode()
	{
		// Set before Destroy so collision and FixedUpdate calls in the same frame do not explode
		// the missile twice.
		exploded = true;		
		Component impact = Instantiate(explosionPrefab, transform.position, transform.rotation);
		// The explosion inherits the missile's velocity so it keeps moving with it.
		impact.gameObject.GetComponent<Rigidbody>().velocity = rb.velocity;
		impact.gameObject.GetComponent<BursterExplosion>().Explode();
		Destroy(gameObject);
	}
}
