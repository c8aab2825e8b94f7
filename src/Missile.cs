/*
 * Drives a missile through launch, aim, engage and explode phases. FireZeMissile detaches it, adds
 * a Rigidbody and throws it forward. After launchTilAimTime, Update starts aiming at an offset
 * point on the bike. After a further aimTilEngageTime, FixedUpdate engages thrust and drag. An
 * engaged missile explodes on proximity or on any collision. While launched it takes multiplied
 * damage, and a kill close to the bike grants rush once.
 */
using UnityEngine;

public class Missile : EnemyBehavior
{
	/// <summary>
	/// The missile tries to hold this height above the follower's y position while engaged.
	/// </summary>
	private const float CRUISE_HEIGHT = 5f;

    [Header("Launching Variables")]
    [Tooltip("Initial force of the launch. This should get it clear of the launch tube before it engages.")]
    public float launchForce = 25;
    [Tooltip("Max force that the rocket can exert once engaged.")]
    public float rocketFullForce = 0.078f;
	public float downForce = 0.00078f;
    [Tooltip("How much room the missile needs in front of it when launching. Will not launch if there are obstructions within this distance.")]
    public float neededLaunchClearance = 15f;
    public LayerMask launchClearanceLayerMask;

    public float launchTilAimTime = 0.75f;
    public float aimTilEngageTime = 0.25f;
    public float aimSpeed = 10f;
    public Vector3 lookOffset;

    public float drag = 5;

    [Header("Payload Variables")]
    [Tooltip("How much more damage the missile takes when armed.")]
	public float armedHitDamageMultiplier = 5f;

    [Tooltip("Use to increase the collider radius while armed to make missile easier to shoot.")]
    public float armedRadius = 0.8f;
	public float despawnDistance = 200f;
	public float explodeProximity = 5f;
	public float explosionDamage = 25;
	public Transform explosionPrefab;
	public Transform destroyedPrefab;
	[Tooltip("Designed to help keep an explosion visible when hitting the player.")]
	public int explosionAheadOffset = 3;

    [Header("Rush Related Variables")]
    [Tooltip("How close the missile must be to get you bonus rush.")]
    public float clutchKillDistance = 10;
    [Tooltip("Bonus rush gained from a close kill.")]
    public float clutchKillRushGain = 25;

    private RaycastHit[] blockage = new RaycastHit[1];

	private ParticleSystem launchSmoke;
	public Animator exhaustAnim;
	private Animator missileAnim;
	private Rigidbody rb;
	private bool initialized;
	private bool launched;
    private bool aiming;
	private bool engaged;
	private bool exploded;
    private float nextActionTime;
    private CapsuleCollider missileCollider;
    private float normalizedForce;
    private float normalizedDownForce;

    public override void Start()
	{
		base.Start();
		Init();
	}

	private void Init()
	{
		// The guard lets both Start and FireZeMissile call Init; a launch can happen before Start,
		// and it needs missileCollider.
		if (!initialized)
		{
			launchSmoke = GetComponentInChildren<ParticleSystem>();
			missileCollider = GetComponent<CapsuleCollider>();

            // Divides by the squared fixed step, so with a 0.02 s step, 0.078 becomes 195 force
            // units and 0.00078 becomes 1.95.
            normalizedForce = rocketFullForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
            normalizedDownForce = downForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
			initialized = true;
		}
	}

    void Update()
    {
        if (aiming) {
            missileCollider.radius = armedRadius;
            // lookOffset is in the bike's local space, so the aim point moves and turns with the
            // bike.
            Quaternion lookTarget = Quaternion.LookRotation(Player.Bike.transform.TransformPoint(lookOffset) - this.transform.position);
            // Within 5 degrees the rotation snaps exactly onto the target; otherwise it eases
            // toward it.
            if (Quaternion.Angle(lookTarget, this.transform.rotation) < 5f) this.transform.rotation = lookTarget;
            else this.transform.rotation = Quaternion.Lerp(this.transform.rotation, lookTarget, Time.fixedDeltaTime * aimSpeed);
        } else if (launched) {
            // The collider radius starts at 0 on launch and grows toward armedRadius, so the
            // missile is easier to hit after it clears the tube.
            missileCollider.radius = Mathf.Lerp(missileCollider.radius, armedRadius, Time.deltaTime * 10);
            // nextActionTime holds the launch-to-aim deadline here, and is then reused for the
            // aim-to-engage deadline.
            if (Time.time >= nextActionTime && rb != null) {
                aiming = true;
                nextActionTime = Time.time + aimTilEngageTime;
                // Releases the X/Y rotation freeze set at launch so the aiming rotation is not
                // held back.
                rb.constraints = RigidbodyConstraints.None;
            }
        }
    }

    void FixedUpdate()
    {
        if (aiming && rb != null) {
            if (engaged && !exploded)
            {
                if ((Player.Bike.transform.position - transform.position).sqrMagnitude < (explodeProximity * explodeProximity))
                {
                    Instantiate(explosionPrefab, transform.position + PlayerNextMove(explosionAheadOffset), transform.rotation);
                    Vector3 impactNormal = transform.position - Player.Bike.transform.position;
                    Player.Collision.DamagingHit(explosionDamage, impactNormal);
                    Destroy(gameObject);
                    exploded = true;
                }
            }
            else if (Time.time >= nextActionTime)
            {
                // we've waited the engage time
                engaged = true;
                exhaustAnim.SetTrigger("EngageThrust");
                rb.drag = drag;
            }
        }
        if (engaged && rb != null) {
            // For example, a missile 8 units above the follower gives heightDiff 3 and is pushed
            // down by 3 × normalizedDownForce; below the cruise height, heightDiff is negative and
            // the push goes upward.
            float heightDiff = (transform.position.y - Player.Follower.transform.position.y) - CRUISE_HEIGHT;
            rb.AddForce((transform.forward * normalizedForce) + (Vector3.down * normalizedDownForce * heightDiff));
        }
    }

	public void FireZeMissile(Vector3 velocityAtRelease)
	{
		Init();
		if (!launched)
		{
            launched = true;
            nextActionTime = Time.time + launchTilAimTime;
            transform.parent = null;
			transform.localScale = new Vector3(1, 1, 1);
			missileCollider.radius = 0;

			rb = gameObject.AddComponent<Rigidbody>();
			rb.mass = 1;
			rb.drag = 0;
			rb.angularDrag = 0f;
            rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
			rb.useGravity = true;
			rb.isKinematic = false;
			rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

			// Keeps the carrier's motion at release and adds the launch impulse along the
			// missile's facing.
			rb.velocity = velocityAtRelease + (launchForce * transform.forward);
			if (launchSmoke != null) launchSmoke.Play();
		}
	}

	public bool ClearToLaunch()
	{
        // The sphere of radius 3 starts 6 units ahead and sweeps to neededLaunchClearance while
        // ignoring triggers. A one-slot buffer is enough because only a zero hit count matters.
        return Physics.SphereCastNonAlloc(transform.position + (transform.forward * 6f), 3f, transform.forward, blockage, neededLaunchClearance, launchClearanceLayerMask,QueryTriggerInteraction.Ignore) < 1;
	}

	public override void GotHit(HitData hitData)
	{
		base.GotHit(hitData);
		// Adds hitDamage × (multiplier − 1) on top of the base hit; for example, 10 damage with
		// multiplier 5 removes a further 40.
		if (HitPoints > 0 && launched && armedHitDamageMultiplier > 1)
		{
			HitPoints -= hitData.hitDamage * (armedHitDamageMultiplier - 1);
			if (HitPoints <= 0) {
				if (clutchKillRushGain > 0 && (Player.Bike.transform.position - transform.position).sqrMagnitude <= (clutchKillDistance * clutchKillDistance)) {
					Slomo.instance.InstantRushGain(clutchKillRushGain);
					clutchKillRushGain = 0; // only one reward
				}
			}
		}
	}

	public override void GotDestroyed()
	{
		base.GotDestroyed();
		// The destroyed effect is also placed ahead of the bike so it stays in view.
		Instantiate(destroyedPrefab, transform.position + PlayerNextMove(explosionAheadOffset), Quaternion.identity);
		Destroy(gameObject, 0.05f);
	}

    void OnCollisionEnter(Collision other)
    {
        // Collisions before engagement are ignored, so launch-tube contact cannot set the missile
        // off; the damage still needs the bike inside explodeProximity.
        if (engaged && !exploded)
        {
			Instantiate(explosionPrefab, transform.position + PlayerNextMove(explosionAheadOffset), transform.rotation);
            if ((Player.Bike.transform.position - transform.position).sqrMagnitude < (explodeProximity * explodeProximity))
            {
                Vector3 impactNormal = transform.position - Player.Bike.transform.position;
                Player.Collision.DamagingHit(explosionDamage, impactNormal);
            }
            exploded = true;
            Destroy(gameObject);
        }
    }

	private Vector3 PlayerNextMove(int movesAhead = 1)
	{
		return Player.Bike.transform.forward * Player.Follower.speed * Time.fixedDeltaTime * movesAhead;
	}
}
