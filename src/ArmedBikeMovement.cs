/*
 * Drives an armed enemy bike along the road relative to the player, on top of the inherited
 * EnemyMovement follower and rigidbody. Update sets the follower's target speed from
 * GetSpeedTarget and eases the bike's roll toward a lean angle, while FixedUpdate pushes it
 * sideways with the force built in GetLateralForceDirection. Both rely on the animation controller
 * fetched in Start to tell whether the spawn sequence is still running. The Strafing property and
 * the lateral steering share lateralMoveDirection, so setting a strafing state overrides the
 * steering value until the state returns to Unaware.
 */
using UnityEngine;

public class ArmedBikeMovement : EnemyMovement
{
	const float MAX_EDGE_DIST = 2.5f;

	[Header("Movement Variables")]
	[Tooltip("Highest lean angle the bike will go to.")]
	public float maximumLean = 14f;
	[Tooltip("Leaning will not start until at least this angle.")]
	public float minLeanThreshold = 5f;
	[Tooltip("How quickly the bike will lean.")]
	public float leanSpeed = 2.5f;
	[Tooltip("Amount by which lateral movement will lean bike per unity velocity.")]
	public float lateralLeanIntensity = 3f;
	[Range(0f, 1f)]
	[Tooltip("Fraction of speed when bike is recovering from hitting the player.")]
	public float recoveringSpeedAdjustment = 0.75f;

	[Header("AI Variables")]
	[Tooltip("Maximum absolute value forwardDistance can have to indicate alongsidedness.")]
	public float maxAlongsidedness = 2f;
	[Tooltip("Minimum absolute value rightDistance can have to indicate we are clear of the player.")]
	public float sideClearance = 2f;
	[Tooltip("How far to lead the player for the purpose of determining alongsidedness.")]
	public float aheadOffset = 2.5f;
	[Tooltip("How far ahead of the player the bike tries to stay.")]
	public float leadDistance = 20f;
	[Tooltip("The closest the bike will get to the player without side clearance.")]
	public float tailgateDistance = 8f;
	[Tooltip("A higher value will cause the bike to ease into matching player speed more gradually.")]
	public float nearTargetEasing = 5f;
	[Tooltip("How far away from directly in fron the bike tries to avoid.")]
	public float lateralAvoidMin = 2f;
	[Tooltip("How far towards directly in fron the bike tries to stay.")]
	public float lateralAvoidMax = 4f;
	[Tooltip("How much more quickly the bike moves laterally when strafing.")]
	public float strafeMoveMultiplier = 1.5f;
	[Tooltip("How quickly the bike adjusts to player movement.")]
	public float reactionSpeed = 2.5f;

	/// <summary>
	/// Signed steering input handed to CalculateLateralForce; the AI keeps it in roughly -1..1, but
	/// strafing sets it to ±strafeMoveMultiplier.
	/// </summary>
	private float lateralMoveDirection;
	/// <summary>
	/// Direction chosen once per spawn turn and held until SpawnTurning ends, when it resets to
	/// zero.
	/// </summary>
	private float spawnMoveDirection;

	private EnemyBikeAnimationController animController;

	private StrafingState strafing = StrafingState.Unaware;
	public StrafingState Strafing
	{
		get
		{
			return strafing;
		}
		set
		{
			// Strafing pushes away from the player's side at the strafe multiplier, e.g.
			// rightDistance 3 gives -1.5; Recovering stops sideways steering. Neither state is
			// changed again by GetLateralForceDirection, which only steers when Unaware.
			strafing = value;
			if (strafing == StrafingState.Strafing)
			{
				lateralMoveDirection = (rightDistance > 0f ? -1 : 1) * strafeMoveMultiplier;
			}
			else if (strafing == StrafingState.Recovering)
			{
				lateralMoveDirection = 0f;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void Start()
	{
		base.Start();
		animController = GetComponentInChildren<EnemyBikeAnimationController>();
	}

	protected override void Update()
	{
		base.Update();

		// The bike counts as grounded once the spawn animation finishes.
		if (!animController.IsSpawning && !isGrounded) { isGrounded = true; }

		follower.TargetSpeed = GetSpeedTarget();

		Quaternion targetLean = Quaternion.identity;
		Vector3 localVelocity = transform.InverseTransformDirection(rb.velocity);
		float baseLean = follower.Rotation;
		// Lean comes from the follower's rotation minus lateral velocity scaled by
		// lateralLeanIntensity; e.g. rotation 2 and local x velocity 4 give 2 - 12 = -10, within
		// ±14 so used as is, while velocity 1 gives -1, below the 5 degree threshold, so the bike
		// stays upright.
		float targetAngle = (baseLean - (localVelocity.x * lateralLeanIntensity));

		if (Mathf.Abs(targetAngle) >= minLeanThreshold)
		{
			if (targetAngle > maximumLean) { targetAngle = maximumLean; }
			else if (targetAngle < -maximumLean) { targetAngle = -maximumLean; }

			targetLean = Quaternion.Euler(0f, 0f, targetAngle);
		}
		else
		{
			targetLean = Quaternion.Euler(0f, 0f, 0f);
		}

		// Each frame moves a fraction (fixedDeltaTime times leanSpeed) of the way toward the
		// target lean, so the roll eases in rather than snapping.
		transform.localRotation = Quaternion.Lerp(transform.localRotation, targetLean, Time.fixedDeltaTime * leanSpeed);
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		rb.AddForce(GetLateralForceDirection());
	}

	private float GetSpeedTarget()
	{
		// Cases, checked in order: too far ahead slows below player speed, ahead or clear to the
		// side runs flat out, close behind matches player speed minus the gap, far behind speeds
		// up; the result is clamped to minSpeed..maxSpeed.
		float target = follower.speed;
		bool hasSideClearance = Mathf.Abs(rightDistance) >= sideClearance;

		if (animController.IsSpawning) { return maxSpeed; }

		if (forwardDistance > leadDistance)
		{
			// E.g. forwardDistance 30, leadDistance 20, easing 5: player speed minus 2.
			target = Player.Follower.speed - ((forwardDistance - leadDistance) / nearTargetEasing);
		}
		else if (forwardDistance > 0f | hasSideClearance)
		{
			target = maxSpeed;
		}
		else if (forwardDistance > -tailgateDistance)
		{
			// forwardDistance is negative here, e.g. -4 gives player speed minus 4, easing off as
			// the gap closes.
			target = Player.Follower.speed + forwardDistance;
		}
		else
		{
			// E.g. forwardDistance -12 with tailgate 8: player speed plus 0.8.
			target = Player.Follower.speed - ((forwardDistance + tailgateDistance) / nearTargetEasing);
		}

		if (target > maxSpeed)
		{
			target = maxSpeed;
		}
		else if (target < minSpeed)
		{
			target = minSpeed;
		}

		return target;
	}

	private Vector3 GetLateralForceDirection()
	{
		if (animController.IsSpawning)
		{
			// Out of a spawn turn the held direction is cleared, so the next turn picks a fresh
			// one.
			if (!animController.SpawnTurning)
			{
				spawnMoveDirection = 0f;
			}
			else if (spawnMoveDirection == 0f && RoadCenterDistance != 0f)
			{
				// How far beyond the player's side limit the bike is, as a fraction of
				// MAX_EDGE_DIST, pointing back toward the centre; e.g. centre distance 10 with
				// limit 8.75 gives 1.25 / 2.5 = 0.5, so direction -0.5. Inside the limit it stays
				// zero and is checked again next step.
				float distanceFromEdge = Mathf.Abs(RoadCenterDistance) - Player.MaxSideDistance;
				if (distanceFromEdge > 0f) { spawnMoveDirection = (distanceFromEdge / MAX_EDGE_DIST) * (RoadCenterDistance > 0f ? -1f : 1f); }
			}
			lateralMoveDirection = spawnMoveDirection;
		}
		else if (Strafing == StrafingState.Unaware)
		{
			// Steering only happens when the bike is not alongside the point aheadOffset in front
			// of the player; alongside, it eases to straight.
			if (Mathf.Abs(forwardDistance - aheadOffset) > maxAlongsidedness)
			{
				if (forwardDistance > 0f)
				{
					// Ahead of the player, staying within MAX_EDGE_DIST of the player's side limit
					// comes first, then keeping the sideways gap between lateralAvoidMin and
					// lateralAvoidMax.
					if (RoadCenterDistance > Player.MaxSideDistance - MAX_EDGE_DIST)
					{
						// Every branch eases by fixedDeltaTime times reactionSpeed, e.g. 0.02 ×
						// 2.5 moves 5% of the remaining gap per physics step.
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, -1f, Time.fixedDeltaTime * reactionSpeed);
					}
					else if (RoadCenterDistance < -(Player.MaxSideDistance - MAX_EDGE_DIST))
					{
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 1f, Time.fixedDeltaTime * reactionSpeed);
					}
					else if (Mathf.Abs(rightDistance) < lateralAvoidMin)
					{
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, rightDistance > 0f ? 1f : -1f, Time.fixedDeltaTime * reactionSpeed);
					}
					else if (Mathf.Abs(rightDistance) > lateralAvoidMax)
					{
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, rightDistance > 0f ? -1f : 1f, Time.fixedDeltaTime * reactionSpeed);
					}
					else
					{
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 0f, Time.fixedDeltaTime * reactionSpeed);
					}
				}
				else if (Mathf.Abs(rightDistance) >= sideClearance)
				{
					lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 0f, Time.fixedDeltaTime * reactionSpeed);
				}
				else if (Mathf.Abs(Player.RoadCenterDistance) > CENTRAL_PASSING_DEADZONE)
				{
					if (Player.RoadCenterDistance < 0f)
					{
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 1f, Time.fixedDeltaTime * reactionSpeed);
					}
					else
					{
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, -1f, Time.fixedDeltaTime * reactionSpeed);
					}
				}
				else
				{
					// With the player near the centre, a tiny random seed picks a side; after that
					// the sign of the running value keeps the same side on later steps.
					if (lateralMoveDirection == 0f) { lateralMoveDirection = Random.Range(-Time.fixedDeltaTime, Time.fixedDeltaTime); }

					if (lateralMoveDirection < 0f)
					{
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, -1f, Time.fixedDeltaTime * reactionSpeed);
					}
					else
					{
						lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 1f, Time.fixedDeltaTime * reactionSpeed);
					}
				}
			}
			else
			{
				lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 0f, Time.fixedDeltaTime * reactionSpeed);
			}
		}

		return CalculateLateralForce(lateralMoveDirection);
	}
}
