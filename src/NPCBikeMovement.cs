/*
 * Drives an NPC bike that keeps a set offset from the player. Each frame it picks a path speed
 * from how far ahead or behind it is and leans from the follower's rotation and its own sideways
 * velocity. Each physics step it pushes sideways toward its target offset while keeping off the
 * road edges.
 */
using UnityEngine;

public class NPCBikeMovement : EnemyMovement
{
	[Header("Movement Variables")]
	[Tooltip("Highest lean angle the bike will go to.")]
	public float maximumLean = 14f;
	[Tooltip("Leaning will not start until at least this angle.")]
	public float minLeanThreshold = 5f;
	[Tooltip("How quickly the bike will lean.")]
	public float leanSpeed = 2.5f;
	[Tooltip("Amount by which lateral movement will lean bike per unity velocity.")]
	public float lateralLeanIntensity = 3f;
	public float tolerance = 2f;
	[Tooltip("How quickly the bike adjusts to player movement.")]
	public float reactionSpeed = 2.5f;

	[Header("AI Variables")]
	public Vector2 playerDistanceTarget;
	private const float MAX_EDGE_DIST = 2.5f;

	private float lateralMoveDirection;

	protected override void OnEnable()
    {
		base.OnEnable();
    }

    protected override void Start()
    {
		base.Start();
    }

    protected override void Update()
    {
		base.Update();
		isGrounded = true;
		follower.TargetSpeed = GetSpeedTarget();
		Quaternion newLean = Quaternion.identity;
		Vector3 localVel = transform.InverseTransformDirection(rb.velocity);
		// Example: rotation 3, local sideways speed -1 and intensity 3 give 3 + 3 = 6, above the
		// threshold of 5, so a 6 degree lean is used. Values under 5 in size give zero lean, and
		// values past ±14 are clamped.
		float leanToApply = follower.Rotation - localVel.x * lateralLeanIntensity;
		if (Mathf.Abs(leanToApply) >= minLeanThreshold)
        {
			if (leanToApply > maximumLean)
            {
				leanToApply = maximumLean;
            }
            else if (leanToApply < -maximumLean)
            {
				leanToApply = -maximumLean;
            }
			newLean = Quaternion.Euler(0f, 0f, leanToApply);
        }
        else
        {
			newLean = Quaternion.Euler(0f, 0f, 0f);
		}
		
		// Uses fixedDeltaTime inside Update, so the lean rate follows the physics step length, not
		// the frame length.
		transform.localRotation = Quaternion.Lerp(transform.localRotation, newLean, Time.fixedDeltaTime * leanSpeed);
	}

    protected override void FixedUpdate()
    {
		base.FixedUpdate();

		// Moving Sideways
		rb.AddForce(GetLateralForceDirection());

	}

	// Returns either max speed, minimum speed, or the maintain position speed depending on where 
	// the player is, and how far NPC bike is from that spot.
	private float GetSpeedTarget()
    {
		float targetSpeed = follower.speed;
		// Outside the tolerance band the speed shifts by the gap: 8 ahead of a target of 5 at
		// player speed 20 gives 17. Inside the band it matches the player's speed.
		if (forwardDistance - playerDistanceTarget.y > tolerance)
        {
			targetSpeed = Player.Follower.speed - (forwardDistance - playerDistanceTarget.y);

		}
		else if (forwardDistance - playerDistanceTarget.y < -tolerance)
        {
			targetSpeed = Player.Follower.speed - (forwardDistance - playerDistanceTarget.y);
		}
		else
        {
			targetSpeed = Player.Follower.speed;
        }
		if (targetSpeed > maxSpeed)
        {
			targetSpeed = maxSpeed;
		}
		else if (targetSpeed < minSpeed)
        {
			targetSpeed = minSpeed;
		}
		return targetSpeed;
	}

	// Returns the direction the NPC should go to reach the player on the sides.
	private Vector3 GetLateralForceDirection()
    {
		// The edge checks come first, so the bike turns back within MAX_EDGE_DIST of the player's
		// side limit even when that moves it away from its target offset.
		if (RoadCenterDistance > Player.MaxSideDistance - MAX_EDGE_DIST)
        {
			lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, -1, Time.fixedDeltaTime * reactionSpeed);
		}
        else if (RoadCenterDistance < -(Player.MaxSideDistance - MAX_EDGE_DIST))
        {
			lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 1, Time.fixedDeltaTime * reactionSpeed);
		}
        else if (rightDistance - playerDistanceTarget.x > tolerance)
		{
			lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, -1, Time.fixedDeltaTime * reactionSpeed);
		}
		else if (rightDistance - playerDistanceTarget.x < -tolerance)
		{
			lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 1, Time.fixedDeltaTime * reactionSpeed);
		}
		else
		{
			lateralMoveDirection = Mathf.Lerp(lateralMoveDirection, 0f, Time.fixedDeltaTime * reactionSpeed);
		}
		return CalculateLateralForce(lateralMoveDirection, 0);
	}
}
