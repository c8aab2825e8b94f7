/*
 * Extends Follower for the player's bike. Each frame it sets a target speed from BaseSpeed, slowed
 * for curves just ahead, scaled by playerSpeedAdjustment and never below corneringSlowestSpeed. It
 * also moves the engine pitch with speed relative to BaseSpeed and passes the adjustment to the
 * backing-track controller. Until the stage is complete it adds to a static travel distance that
 * unlocks an achievement at 120000.
 */
using PathCreation;
using UnityEngine;

public class PlayerFollower : Follower {
	private const float ACHIEVEMENT_TRAVEL_DISTANCE = 120000;

	//because the follower gets modified by score and other things, we need to keep track of the base speed
	public float BaseSpeed { get; set; }
	[Tooltip("Smallest turn angle at which the bike will start slowing down.")]
	public float corneringSlowdownMinThreshold = 10;
	[Tooltip("Turn angle at which the bike will reach slowest turn speed.")]
	public float corneringSlowdownMaxThreshold = 45;
	[Tooltip("Bike's slowest turn speed.")]
	public float corneringSlowestSpeed = 35;
	[Tooltip("How far ahead (in seconds) to look for speed adjustment due to turns.")]
	public float turningLookAheadTime = 0.25f;

	[HideInInspector]
	public float playerSpeedAdjustment;

	private static bool gotTravelDist;

	public float pitchPerSpeed = 0.05f;
	private float startingPitch = 1;
	private AudioSource engineSource;

	public static float TravelDistance {get; protected set;}

	protected override void Start() {
		base.Start();
		// BaseSpeed starts as the inspector speed, before any adjustment.
		BaseSpeed = speed;
		engineSource = GetComponent<AudioSource>();
		startingPitch = engineSource.pitch;
	}

	protected override void Update() {
		base.Update();

		var lookAheadAngle = GetLookAheadAngle();
		TargetSpeed = BaseSpeed;
		if (lookAheadAngle >= corneringSlowdownMaxThreshold) {
			TargetSpeed = corneringSlowestSpeed;
		} else if (lookAheadAngle > corneringSlowdownMinThreshold) {
			// Linear between the thresholds: with the defaults of 10 and 45, a look-ahead of 27.5
			// gives perc 0.5, halfway from BaseSpeed to 35.
			var perc = (lookAheadAngle - corneringSlowdownMinThreshold) / (corneringSlowdownMaxThreshold - corneringSlowdownMinThreshold);
			TargetSpeed = Mathf.Lerp(BaseSpeed, corneringSlowestSpeed, perc);
		}
		// The adjustment applies after cornering, so 0.2 turns a target of 40 into 48; the floor
		// is then enforced.
		TargetSpeed *= 1 + playerSpeedAdjustment;
		if (TargetSpeed < corneringSlowestSpeed) {
			TargetSpeed = corneringSlowestSpeed;
		}

		MasterAudioController.ThrottleBasedBackingTrack(playerSpeedAdjustment);

		// Pitch rises with speed above BaseSpeed: 5 over at 0.05 per unit adds 0.25.
		engineSource.pitch = startingPitch + (speed - BaseSpeed) * pitchPerSpeed;

		if (!ScoreEvaluator.StageCompleted) {
			TravelDistance += speed * Time.deltaTime;

			// gotTravelDist is static, so the unlock call happens at most once per run, even
			// across instances and resets.
			if (!gotTravelDist && TravelDistance >= ACHIEVEMENT_TRAVEL_DISTANCE) {
				gotTravelDist = true;
				AchievementManager.Unlock("marathoner");
			}
		}
	}

	public static void ResetTravelDistance() => TravelDistance = 0;

	private float GetLookAheadAngle() {
		var futureDist = distanceTravelled + speed * turningLookAheadTime;
		var futureDelta = futureDist + speed * Time.deltaTime;
		var dir1 = Player.PlayerPathCreator.path.GetDirectionAtDistance(futureDist);
		var dir2 = Player.PlayerPathCreator.path.GetDirectionAtDistance(futureDelta);

		// The angle between path directions one frame of travel apart at the look-ahead point,
		// divided by deltaTime to give a rate per second.
		return Vector3.Angle(dir1, dir2) / Time.deltaTime;
	}
}
