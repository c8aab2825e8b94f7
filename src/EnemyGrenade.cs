/*
 * Runs a thrown grenade that spins from spawn, bounces off the road while falling, and explodes
 * either on a timer or when the player's bike comes close. Both explosion paths spawn the
 * explosion prefab ahead of the bike along its heading, set exploded and destroy the object. The
 * timer path damages the bike only inside explodeProximity, while the proximity path always
 * damages it. Being shot down instead goes through GotDestroyed, which spawns the destroyed
 * prefab.
 */
using UnityEngine;

public class EnemyGrenade : EnemyBehavior
{
	private const float GROUND_COLLISION_DIST = 0.5f;

	[Tooltip("Percentage of velocity transferred to new direction on a bounce.")]
	public float bounciness = 0.9f;

	public float explodeProximity = 5;
	public float detonateProximity = 2;
	public float explosionDamage = 25;
	public Transform explosionPrefab;
	public Transform destroyedPrefab;
	[Tooltip("Designed to help keep an explosion visible when hitting the player.")]
	public int explosionAheadOffset = 5;
	public float explodeAfterTime = 2.25f;
	public float spinForce = 20;
	
	/// <summary>
	/// Bitmask 8192 is 2^13, so the bounce raycast only sees physics layer 13.
	/// </summary>
	private LayerMask roadLayer = 8192;

	private ParticleSystem sparks;
	private Rigidbody rb;
	private float usedForwardVelocity;

	private float elapsed;
	private bool exploded;

	public override void Start()
	{
		base.Start();
		rb = GetComponent<Rigidbody>();
		rb.AddRelativeTorque(new Vector3(0, spinForce, 0));
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed >= explodeAfterTime)
		{
			if (!exploded)
			{
				Instantiate(explosionPrefab, transform.position + PlayerNextMove(explosionAheadOffset), transform.rotation);
				// Squared distances are compared to avoid a square root; with explodeProximity 5
				// the bike must be under 25 squared units away.
				if ((Player.Bike.transform.position - transform.position).sqrMagnitude < (explodeProximity * explodeProximity))
				{
					Vector3 impactNormal = transform.position - Player.Bike.transform.position;
					Player.Collision.DamagingHit(explosionDamage, impactNormal);
				}
				exploded = true;
				Destroy(gameObject);
			}
		} 
	}

	void FixedUpdate()
	{
		RaycastHit hit;
		// A positive dot product with gravity means the grenade is moving downward. Bouncing only
		// then stops the reflect from firing again while it rises away from the road inside the
		// 0.5 ray length.
		if (Vector3.Dot(Physics.gravity, rb.velocity) > 0 && Physics.Raycast(transform.position, Physics.gravity, out hit, GROUND_COLLISION_DIST, roadLayer)) {
			Debug.DrawRay(hit.point, hit.normal, Color.cyan, 5);
			Vector3 newVelocity = Vector3.Reflect(rb.velocity, hit.normal);
			Debug.DrawRay(hit.point, newVelocity, Color.magenta, 5);
			// With bounciness 0.9, a 10 unit/s fall comes back as 9 unit/s.
			rb.velocity = newVelocity * bounciness;
		}

		// Unlike the timer explosion, this path damages the bike without a second range check,
		// because being inside detonateProximity already implies the hit.
		if (!exploded && (Player.Bike.transform.position - transform.position).sqrMagnitude < (detonateProximity * detonateProximity))
		{
			Instantiate(explosionPrefab, transform.position + PlayerNextMove(explosionAheadOffset), transform.rotation);
			Vector3 impactNormal = transform.position - Player.Bike.transform.position;
			Player.Collision.DamagingHit(explosionDamage, impactNormal);
			exploded = true;
			Destroy(gameObject);
		} 
	}

	public override void GotHit(HitData hitData)
	{
		base.GotHit(hitData);
	}

	public override void TookDamage(float damage)
	{
		base.TookDamage(damage);
	}

	public override void GotDestroyed()
	{
		base.GotDestroyed();
		Instantiate(destroyedPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}

	/// <summary>
	/// Gives the offset the bike covers in movesAhead physics steps; for example, speed 40, a 0.02
	/// s step and 5 moves put the explosion 4 units ahead.
	/// </summary>
	private Vector3 PlayerNextMove(int movesAhead = 1)
	{
		return Player.Bike.transform.forward * Player.Follower.speed * Time.fixedDeltaTime * movesAhead;
	}
}
