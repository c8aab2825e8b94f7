/*
 * Runs a roller that rides between side rails toward the bike. ReleaseRoller detaches it, adds a
 * Rigidbody and picks a random side. Each physics step a downward ray checks for rail layers; the
 * first contact arms the roller, and sparks show while it touches. Once armed, it explodes near
 * the bike, despawns far behind it, and adds a force made of sideways, forward and downward parts
 * along the player mover's axes. It zigzags by flipping side after rail or wall hits, and it takes
 * multiplied damage while armed.
 */
using UnityEngine;

public class Roller : EnemyBehavior
{
	private const float RAIL_COLLISION_DIST = 1f;

	public float maxForwardVelocity = 100f;
	public float horizontalVelocity = 50f;
	public float downVelocity = 10f;

	public float groundCollisionDistance = 0.5f;
    /// <summary>
    /// 8192 is the bitmask for physics layer 13.
    /// </summary>
    private LayerMask railLayers = 8192;
    [Tooltip("Percentage of velocity transferred to new direction on a bounce.")]
    public float bounciness = 1f;
    public const float DIRECTION_CHANGE_COOLDOWN = 0.1f;
	private const float AHEAD_SLOWDOWN = 0f;

	[Tooltip("How much more damage the roller takes when armed.")]
	public float armedHitDamageMultiplier = 5f;

	public float despawnDistance = 75f;
	public float explodeProximity = 2.5f;
	public float explosionDamage = 40f;
	public Transform explosionPrefab;
	public Transform destroyedPrefab;
	[Tooltip("Designed to help keep an explosion visible when hitting the player.")]
	public int explosionAheadOffset = 3;

	private Animator rollerAnim;
	private ParticleSystem sparks;
	private Rigidbody rb;
	private bool armed;
	private bool released;
	private bool horizontalFlipped;
	private float nextDirectionChangeAllowed;
	private float usedForwardVelocity;

	public override void Start()
	{
		base.Start();
		rollerAnim = GetComponentInChildren<Animator>();
		sparks = GetComponent<ParticleSystem>();
		usedForwardVelocity = maxForwardVelocity;
	}

	void FixedUpdate()
	{
		Vector3 downMove = Vector3.zero;

		RaycastHit hit;
		if (Physics.Raycast(transform.position, -transform.up, groundCollisionDistance, railLayers)) {
			if (sparks != null && !sparks.isPlaying)
			{
				sparks.Play();
			}
			// The rb check means arming waits for release; the spin trigger is sent only once.
			if (!armed && rb != null)
			{
				armed = true;
				rollerAnim.SetTrigger("StartSpinning");
			}
		}
		else
		{
			if (sparks != null && sparks.isPlaying)
			{
				sparks.Stop();
			}
			if (armed)
			{
				// While armed but off the rail, the roller is pushed along the follower's down
				// direction to bring it back to the surface.
				downMove = -Player.Follower.transform.up * downVelocity;
			}
		}

		if (armed)
		{
			float sqrPDist = (Player.Bike.transform.position - transform.position).sqrMagnitude;
			float zDist = Vector3.Dot(Player.Bike.transform.forward, Player.Bike.transform.position - transform.position);
			if (sqrPDist < (explodeProximity * explodeProximity))
			{
				Instantiate(explosionPrefab, transform.position + PlayerNextMove(explosionAheadOffset), transform.rotation);
				Vector3 impactNormal = transform.position - Player.Bike.transform.position;
				Player.Collision.DamagingHit(explosionDamage, impactNormal);
				Destroy(gameObject);
			}
			else if (sqrPDist > (despawnDistance * despawnDistance) && zDist > 0)
			{
				Destroy(gameObject);
			}

			// If the bike is ahead, the roller chases at full speed. Otherwise it matches the
			// follower's speed, capped at the maximum: follower 80 with a max of 100 gives 80, and
			// follower 120 gives 100.
			if (Vector3.Dot((Player.Bike.transform.position - transform.position).normalized, Player.Bike.transform.forward) > 0)
			{
				usedForwardVelocity = maxForwardVelocity;
			}
			else
			{
				usedForwardVelocity = Player.Follower.speed - AHEAD_SLOWDOWN;
				if (usedForwardVelocity > maxForwardVelocity)
				{
					usedForwardVelocity = maxForwardVelocity;
                }
			}

            // The 0.1 s cooldown is shared with OnCollisionEnter, so one wall contact cannot flip
            // the direction twice in a row.
            if (Time.time > nextDirectionChangeAllowed)
            {
                // Casts 1 unit toward the side the roller is currently heading.
                if (Physics.Raycast(transform.position, (horizontalFlipped ? -1 : 1) * Player.Mover.transform.right, out hit, RAIL_COLLISION_DIST, railLayers))
                {
                    horizontalFlipped = !horizontalFlipped;

                    Vector3 newVelocity = Vector3.Reflect(rb.velocity, hit.normal);
                    // Only the horizontal parts are reflected; vertical speed carries over before
                    // bounciness scales the whole vector.
                    newVelocity = new Vector3(newVelocity.x, rb.velocity.y, newVelocity.z) * bounciness;
                    rb.velocity = newVelocity;

                    nextDirectionChangeAllowed = Time.time + DIRECTION_CHANGE_COOLDOWN;
                }
            }

			// These values go to AddForce every step, so they keep accelerating the roller rather
			// than setting its speed.
			Vector3 horizontalMove = (horizontalFlipped ? -1 : 1) * Player.Mover.transform.right * horizontalVelocity;
			Vector3 forwardMove = Player.Mover.transform.forward * usedForwardVelocity;

			Vector3 totalMove = horizontalMove + forwardMove + downMove;
			rb.AddForce(totalMove);

		}
	}

	public void ReleaseRoller(Vector3 velocityAtRelease)
	{
		if (!released)
		{
			released = true;
			transform.parent = null;
			transform.rotation = Quaternion.identity;

			rb = gameObject.AddComponent<Rigidbody>();
			rb.useGravity = true;
			rb.isKinematic = false;
			rb.drag = 1;
			rb.angularDrag = 0;
			rb.mass = 1;
			rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
			rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

			// Gives roughly even odds of starting toward either side.
			if (Random.Range(0, 1f) > 0.5f)
			{
				horizontalFlipped = true;
			}
			rb.velocity = velocityAtRelease + Vector3.down * downVelocity;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// Contact with anything but road flips the direction the same way a rail raycast does.
		if (collision.gameObject.tag != "RoadChunk" && armed && Time.time > nextDirectionChangeAllowed)
		{
			horizontalFlipped = !horizontalFlipped;

			ContactPoint cp = collision.GetContact(0);

			Vector3 newVelocity = Vector3.Reflect(rb.velocity, cp.normal);
            newVelocity = new Vector3(newVelocity.x, rb.velocity.y, newVelocity.z) * bounciness;
			rb.velocity = newVelocity;

			nextDirectionChangeAllowed = Time.time + DIRECTION_CHANGE_COOLDOWN;
		}
	}

	public override void GotHit(HitData hitData)
	{
		base.GotHit(hitData);
		if (HitPoints > 0 && armed && armedHitDamageMultiplier > 1)
		{
			// Extra damage of hitDamage × (multiplier − 1) applies only while armed and still
			// alive.
			HitPoints -= hitData.hitDamage * (armedHitDamageMultiplier - 1);
		}
	}

	public override void GotDestroyed()
	{
		base.GotDestroyed();
		Instantiate(destroyedPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}

	private Vector3 PlayerNextMove(int movesAhead = 1)
	{
		return Player.Bike.transform.forward * Player.Follower.speed * Time.fixedDeltaTime * movesAhead;
	}
}
