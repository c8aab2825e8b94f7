/*
 * Moves an object along the player's shared path at a speed that eases toward TargetSpeed, placing
 * and rotating it each frame and optionally offsetting it in the path's frame. The one master
 * follower listens for path changes, re-projects itself onto the new path and sends the distance
 * shift through the static pathUpdated delegate, which every other follower listens to so all stay
 * aligned. Subscriptions are made in the first Update where the path creator exists and removed in
 * OnDisable. ConstrainMaxSpeed and ConstrainMinSpeed set temporary speed bounds that TargetSpeed
 * keeps to until constrainedUntil.
 */
using PathCreation;
using UnityEngine;

public class Follower : MonoBehaviour {
	public delegate void OnPathUpdate(float distanceDiff);

	[Tooltip("Indicates whether this is the master follower. Only the master follower gets the path position update and sends that offset to the rest of the followers.")]
	public bool isMaster;
	[Tooltip("The speed (m/s) at which the follower is moving along the path.")]
	public float speed = 30;
	[Tooltip("How quickly the follower can accelerate.")]
	public float accelerationRate = 2.5f;
	[Tooltip("For anything that needs to follow an offset of the center of the path.")]
	public Vector3 pathOffset;

	protected float distanceTravelled;
	protected float rotationAngle;
	protected bool turningRight;

	private bool usingPathOffset;
	private bool initializedPath;

	protected float constrainedUntil;
	protected float constrainedMaxSpeed = float.PositiveInfinity;
	protected float constrainedMinSpeed;

	/// <summary>
	/// Static and so shared by every follower: the master invokes it and the others listen.
	/// </summary>
	public static OnPathUpdate pathUpdated;

	private float targetSpeed;

	public float StartDistance { get; set; }

	public Vector3 PointAtDistance { get; protected set; }
	/// <summary>
	/// Signed turn rate in degrees per second, positive when turningRight is set.
	/// </summary>
	public float Rotation => turningRight ? rotationAngle : -rotationAngle;

	public float TargetSpeed {
		get => targetSpeed;
		set {
			targetSpeed = value;
			// Clamping applies only inside an active constraint window, and only to values
			// assigned while it is active.
			if (constrainedUntil > Time.time) {
				if (targetSpeed > constrainedMaxSpeed) {
					targetSpeed = constrainedMaxSpeed;
				} else if (targetSpeed < constrainedMinSpeed) {
					targetSpeed = constrainedMinSpeed;
				}
			}
		}
	}

	/// <summary>
	/// Wrapped by the path length, so a follower several laps in reports its position within one
	/// lap.
	/// </summary>
	public float DistanceOnPath => distanceTravelled % Player.PlayerPathCreator.path.length;

	public bool SpeedConstrained => Time.time < constrainedUntil;

	private void OnDisable() {
		if (!isMaster) {
			pathUpdated -= ApplyPathUpdate;
		} else if (Player.PlayerPathCreator != null) {
			Player.PlayerPathCreator.pathUpdated -= OnPathChanged;
		}
		// Cleared so that enabling the follower again subscribes it anew in the next Update.
		initializedPath = false;
	}

	protected virtual void Start() {
		TargetSpeed = speed;

		usingPathOffset = pathOffset.magnitude > 0;
		distanceTravelled = StartDistance;
		transform.position = Player.PlayerPathCreator.path.GetPointAtDistance(distanceTravelled);
		var rot = Player.PlayerPathCreator.path.GetRotationAtDistance(distanceTravelled).eulerAngles;
		// Adds 90 degrees of roll to the path's orientation; Update does the same.
		transform.rotation = Quaternion.Euler(rot.x, rot.y, rot.z + 90);
	}

	protected virtual void Update() {
		if (!initializedPath && Player.PlayerPathCreator != null) {
			if (isMaster) {
				Player.PlayerPathCreator.pathUpdated += OnPathChanged;
			} else {
				pathUpdated += ApplyPathUpdate;
			}
			initializedPath = true;
		}

		var prevForward = transform.forward;

		// Advances by the current speed, not by TargetSpeed; speed catches up in the lerp below.
		distanceTravelled += speed * Time.deltaTime;
		PointAtDistance = Player.PlayerPathCreator.path.GetPointAtDistance(distanceTravelled);
		var rot = Player.PlayerPathCreator.path.GetRotationAtDistance(distanceTravelled).eulerAngles;
		transform.rotation = Quaternion.Euler(rot.x, rot.y, rot.z + 90);
		if (usingPathOffset) {
			// Offset x runs along the cross product of path up and forward, y along path up and z
			// along forward.
			transform.position = PointAtDistance + pathOffset.x * Vector3.Cross(Player.PlayerPathCreator.path.up, transform.forward) + pathOffset.y * Player.PlayerPathCreator.path.up + pathOffset.z * transform.forward;
		} else {
			transform.position = PointAtDistance;
		}

		if (Time.deltaTime > 0) {
			// Degrees turned since the last frame, per second; skipped when deltaTime is 0, as it
			// is while paused.
			rotationAngle = Vector3.Angle(prevForward, transform.forward) / Time.deltaTime;
		}
		// Set when the previous forward has a positive component along the new right axis.
		turningRight = Vector3.Dot(prevForward, transform.right) > 0;

		// Eases speed exponentially: at 60 fps with rate 2.5, each frame closes about 4% of the
		// gap to the target.
		speed = Mathf.Lerp(speed, TargetSpeed, Time.deltaTime * accelerationRate);

		// When the window ends the bounds reset, but targetSpeed keeps any clamped value until it
		// is set again.
		if (Time.time > constrainedUntil) {
			constrainedMaxSpeed = float.PositiveInfinity;
			constrainedMinSpeed = 0;
		}
	}

	private void OnPathChanged() {
		var oldDist = distanceTravelled;
		// The master re-projects its world position onto the changed path, and the change in
		// distance is sent to the other followers.
		distanceTravelled = Player.PlayerPathCreator.path.GetClosestDistanceAlongPath(transform.position);

		var diff = distanceTravelled - oldDist;
		pathUpdated?.Invoke(diff);
	}

	private void ApplyPathUpdate(float distDiff) {
		distanceTravelled += distDiff;
	}

	public void SetDistanceOnPath(float distance) => distanceTravelled = distance;

	public void ConstrainMaxSpeed(float constrainSpeed, float until) {
		constrainedMaxSpeed = constrainSpeed;
		constrainedUntil = until;
		// Reassigning the current target runs the setter, so the new cap applies at once.
		TargetSpeed = targetSpeed;

		if (speed > constrainedMaxSpeed) {
			speed = constrainedMaxSpeed;
		}
	}

	public void ConstrainMinSpeed(float constrainSpeed, float until) {
		constrainedMinSpeed = constrainSpeed;
		constrainedUntil = until;

		// Unlike ConstrainMaxSpeed, the target is not reassigned here; speed rises to the floor at
		// once, but TargetSpeed is clamped only when it is next set.
		if (speed < constrainedMinSpeed) {
			speed = constrainedMinSpeed;
		}
	}

	public Vector3 MovementForce => transform.forward * speed;

	public void Stop() {
		speed = 0;
	}
}
