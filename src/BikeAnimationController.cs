/*
 * Drives the bike's animator, engine and tire audio, tire smoke and speed-line particles from
 * Handlegun throttle and turn input and the Follower's speed. Update compares this frame's input
 * with the last frame's to spot sudden turns or throttle drops, which screech, and sharp throttle
 * rises, which rev. Speed lines keep running while throttle is positive. RampUp starts a timed
 * overdrive that changes the line rate and size and blocks revs until it ends, and a new call
 * cancels the one running.
 */
using System.Collections;
using UnityEngine;

public class BikeAnimationController : MonoBehaviour {
	private const string BIKE_SPEED_PARAM = "BikeSpeed";

	public Animator bikeAnimator;

	public AudioSource engineSource;
	public AudioClip engineRevClip;
	public AudioClip overdriveRevClip;

	public AudioSource tireSource;
	[Header("Tire Smoke Settings")]
	public ParticleSystem tireSmoke;

	[Header("Speed Line Settings")]
	public ParticleSystem speedLines;
	[Range(0, 1)]
	public float throttleRevThreshold = 0.3f;
	//how strong the turn needs to be in order to cause a tire screach
	[Header("Tire Screech Settings")]
	[Range(0, 2)]
	public float tireScreechThreshold = 1;
	public float tireScreechDuration = 0.3f;
	public int initialPlumes = 3;
	public int plumesPerFrame = 1;

	public float baseLineSpeed = 10;

	[Tooltip("How much additional line speed is applied with higher throttle forward.")]
	public float lineSpeedThrottleRatio = 5;

	[Tooltip("How many speed lines to emit on an engine rev.")]
	public int revLines = 5;

	[Tooltip("Shortest time between engine revs.")]
	public float minRevInterval = 2;

	private Follower bikeFollower;
	private float baseSpeed;

	private float tireVolume;
	private float prevThrottle;
	private float prevTurn;
	private float stopScreechAt;
	private float nextRevAllowedAt;
	private bool isScreeching;
	private bool ramped;
	private float normalLineSize;
	private Coroutine rampRoutine;

	private ParticleSystem.MainModule mainSpeedLineModule;
	private ParticleSystem.EmissionModule speedLineEmission;

	private void Start() {
		mainSpeedLineModule = speedLines.main;
		speedLineEmission = speedLines.emission;
		bikeFollower = GetComponent<Follower>();
		// The starting Follower speed is the reference for the animator ratio: base 30 and current
		// 45 give BikeSpeed 1.5.
		baseSpeed = bikeFollower.speed;
		tireVolume = tireSource.volume;
		// Tire audio starts muted, and the inspector volume is restored only while a screech runs.
		tireSource.volume = 0;
	}

	private void Update() {
		bikeAnimator.SetFloat(BIKE_SPEED_PARAM, bikeFollower.speed / baseSpeed);

		// Per-frame input changes, so a throttle held steady at any level never triggers a screech
		// or rev.
		float throttleDelta = Handlegun.Throttle - prevThrottle;
		float turnDelta = Handlegun.TurnStrength - prevTurn;

		if (isScreeching) {
			if (Time.time >= stopScreechAt) {
				tireSource.volume = 0;
				isScreeching = false;
			} else {
				tireSmoke.Emit(plumesPerFrame);
			}
		} else if (Mathf.Abs(turnDelta) > tireScreechThreshold || throttleDelta < -throttleRevThreshold) {
			tireSource.volume = tireVolume;
			tireSmoke.Emit(initialPlumes);
			isScreeching = true;
			stopScreechAt = Time.time + tireScreechDuration;
		}

		// A rev needs a throttle jump above the threshold, the cooldown over and no ramp active;
		// throttle going from 0.1 to 0.5 gives a delta of 0.4, which is above 0.3.
		if (throttleDelta > throttleRevThreshold && Time.time >= nextRevAllowedAt && !ramped) {
			engineSource.PlayOneShot(engineRevClip);
			bikeAnimator.SetTrigger("Rev");
			//play the line
			if (!speedLines.isPlaying) {
				speedLines.Play();
			}
			speedLines.Emit(revLines);
			nextRevAllowedAt = Time.time + minRevInterval;
		}

		if (Handlegun.Throttle > 0 || ramped) {
			if (!speedLines.isPlaying) {
				speedLines.Play();
			}
			// Line simulation speed grows with throttle: with the defaults, throttle 0.8 gives 10
			// + 0.8 * 5 = 14.
			mainSpeedLineModule.simulationSpeed = baseLineSpeed + Handlegun.Throttle * lineSpeedThrottleRatio;
		} else if (speedLines.isPlaying) {
			// StopEmitting lets lines already on screen finish instead of clearing them.
			speedLines.Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

		prevThrottle = Handlegun.Throttle;
		prevTurn = Handlegun.TurnStrength;
	}

	public void RampUp(float rate, float size, float duration) {
		engineSource.PlayOneShot(overdriveRevClip);
		// Stopping a running ramp skips its restore step, so ramped stays true until the new ramp
		// ends.
		if (rampRoutine != null) {
			StopCoroutine(rampRoutine);
		}
		rampRoutine = StartCoroutine(Ramping(rate, size, duration));
	}

	private IEnumerator Ramping(float rampedRate, float rampSize, float duration) {
		// Only the size from before the first ramp is saved, so chained ramps restore the original
		// size and not a ramp size.
		if (!ramped) {
			normalLineSize = mainSpeedLineModule.startSize.constant;
		}
		ramped = true;
		speedLineEmission.rateOverTimeMultiplier = rampedRate;
		mainSpeedLineModule.startSize = rampSize;

		yield return new WaitForSeconds(duration);
		ramped = false;
		// The rate multiplier goes back to 1, not to whatever it was before the ramp.
		speedLineEmission.rateOverTimeMultiplier = 1;
		mainSpeedLineModule.startSize = normalLineSize;
	}
}
