/*
 * Drives a pair of handlegun pickups, one per hand, that sit in holsters and act as thumbstick
 * handles until drawn. While a hand is attached to a holstered gun, Update copies its thumbstick
 * into static per-side vectors that Throttle and TurnStrength combine. Drawing the gun through
 * OnActivate marks it held. Letting go calls OnDeactivate, which sets dropped, so the next
 * FixedUpdate unparents the gun and throws it through Release. Holster and ReAttach return the gun
 * to a holster, and nextReAttach, which other interactables also set, delays reattachment after a
 * hand lets go.
 */
using UnityEngine;
using UnityEngine.Events;

// control handlegun menu instance
public class Handlegun : Pickupable
{
	public const float UNSNAP_THRESHOLD = 2000f;
	private const float CYBORG_HELD_STEER_CONTROL = 0.75f;

	public bool isRight;
	public Collider gripCollider;
	public Collider[] otherColliders;
	public Holster defaultHolster;
	[Tooltip("Piece that remains in holster when drawing handlegun in sword mode.")] public GameObject fauxFront;
	public GameObject laserPointer;
	
	[Tooltip("Events that happen when the trigger is pressed while this object is not held.")]
	public UnityEvent onTriggerDownAttached;
	[Tooltip("Events that happen when the trigger is pressed while this object is held.")]
	public UnityEvent onTriggerDownHeld;

	public UnityEvent onTriggerReleased;

	[Tooltip("How long after releasing your hand from the attached gun before it will allow it to reattach. (Prevents it immediately reattaching)")] 
	public float reAttachDelay = 0.5f;

	public bool FireLock { get; set; }
	public static bool TurnLock { get; set; }

	/// <summary>
	/// The held flags are static per side, so every right-side instance shares one value and every
	/// left-side instance shares another.
	/// </summary>
	public bool BeingHeld {
		get {
			return isRight ? rightBeingHeld : leftBeingHeld;
		}
		set {
			if (isRight) {
				rightBeingHeld = value;
			} else {
				leftBeingHeld = value;
			}
		}
	}

	public bool PartnerBeingHeld {
		get {
			return isRight ? leftBeingHeld : rightBeingHeld;
		}
	}

	public static float Throttle {
		get {
			// Both sticks add and the sum is clamped: 0.8 + 0.6 gives 1, so either hand alone can
			// reach full throttle.
			float both = rightThumbstick.y + leftThumbstick.y;
			if (both > 1f) { return 1f; }
			else if (both < -1f) { return -1f; }
			return both;
		}
	}

	public static float TurnStrength {
		get {
			// TurnLock is static and is reset to false by every instance's Awake.
			if (TurnLock) { return 0f; }
			return Mathf.Clamp(rightThumbstick.x + leftThumbstick.x,-1f,1f);
		}
	}

	private static bool rightBeingHeld;
	private static bool leftBeingHeld;

	private Animator sidearmAnim;
	
	private bool triggerDownHeld;
	private bool triggerDownAttached;

	public static float nextReAttach;

	private static Vector2 rightThumbstick;
	private static Vector2 leftThumbstick;

	public bool Holstered {
		get {
			return transform.parent != null && transform.parent.tag == "Holster";
		}
	}

	public void Awake() {
		TurnLock = false;
		fauxFront.SetActive(false);
	}

    protected override void Start() {
        base.Start();
        sidearmAnim = GetComponent<Animator>();
		Holster();
	}

	private void Update() {
		// Each side's stick is cleared every frame. A held gun contributes nothing unless the bike
		// is a Cyborg, which passes 75 percent of the input.
		if (isRight) { rightThumbstick = Vector2.zero; }
		else { leftThumbstick = Vector2.zero; }

		if (Actor != null) {
			if (BeingHeld) {
				if (DataManager.saveData.laserPointerAlwaysOn && !sidearmAnim.GetBool("SwordOut")) {
					laserPointer.SetActive(true);
				}

				if (DataManager.saveData.bikeType == BikeType.Cyborg) {
					if (isRight) { rightThumbstick = Actor.ThumbstickDirection * CYBORG_HELD_STEER_CONTROL; }
					else { leftThumbstick = Actor.ThumbstickDirection * CYBORG_HELD_STEER_CONTROL; }
				}
			} else {
				if (isRight) { rightThumbstick = Actor.ThumbstickDirection; }
				else { leftThumbstick = Actor.ThumbstickDirection; }
			}
		}
	}

	protected override void FixedUpdate()
	{
		if (BeingHeld) {
			// if we didn't so this it must have been removed by something else collider mechanic, e.g bocking dart
			if (!Actor && dropped) {
				dropped = false;
				BeingHeld = false;
				transform.parent = null;
				StartCoroutine(TimedGripEnable(0.2f));
				Release();
			}
			base.FixedUpdate();
		}
	}

	public override void TriggerDown(float triggerWeight) {
		if (FireLock) { return; }

		if (BeingHeld) {
			// Each event is blocked while the other press is still active, so a press that began
			// while attached does not also fire the held event. TriggerUp clears both flags.
			if (onTriggerDownHeld != null && !triggerDownAttached) {
				onTriggerDownHeld.Invoke();
				triggerDownHeld = true;
			}
		} else {
			if (onTriggerDownAttached != null && !triggerDownHeld) {
				onTriggerDownAttached.Invoke();
				triggerDownAttached = true;
			}
		}
	}

	public override void TriggerUp() {
		triggerDownHeld = false;
		triggerDownAttached = false;

		if (onTriggerReleased != null) {
			onTriggerReleased.Invoke();
		}
	}

	public void LaserPointerPower(bool powerOn) {
		if (!DataManager.saveData.laserPointerAlwaysOn && !sidearmAnim.GetBool("SwordOut")) {
			laserPointer.SetActive(powerOn);
		}
	}

	protected override void OnTouched (Hand actor)
	{
		// if holstered, re-attach
		if (Holstered && Actor == null && Time.time >= nextReAttach) {
			Actor = actor;
			Attach();
		}
	}

	protected override void OnApproachedBy(Hand actor)
	{
	}

	protected override void OnRetreatFrom(Hand actor)
	{
	}
	
	protected override void OnActivate() {
		BeingHeld = true;

		if (sidearmAnim.GetBool("SwordMode")) {
			sidearmAnim.SetBool("SwordOut", true);
			fauxFront.SetActive(true);
		} else {
			sidearmAnim.SetBool("SightsOn", true);
		}

		base.OnActivate();
		Actor.handAnimator.SetBool("Gun", true);

		foreach (Collider col in otherColliders) {
			col.enabled = true;
		}
	}

	protected override void OnDeactivate()
	{
		if (BeingHeld) {
			// Records one last sample before Actor is cleared, so Release includes the final hand
			// velocity.
			dropped = true;
			AddTrackInfo(Actor.IsTracking());
		}
		Actor.handAnimator.SetBool("Drive", false);
		Actor.handAnimator.SetBool("Gun", false);
	}

	public void Attach() {
		Actor.transform.SetParent(transform);
		
		Actor.handAnimator.SetBool("Open", true);
		Actor.handAnimator.SetBool("Drive", true);
        Actor.handAnimator.SetBool("Gun", false);
        Actor.handAnimator.SetBool("Grenade", false);

		// A right hand without rightHandOffset falls through to leftHandOffset. With neither
		// offset, the hand is parented but not moved.
		if (Actor.isRightHand && rightHandOffset != null) {
			Actor.GetComponent<HandToControllerTracking>().OnAttach(rightHandOffset);
			Actor.transform.localPosition = rightHandOffset.localPosition;
            Actor.transform.localRotation = rightHandOffset.localRotation;
		} else if (leftHandOffset != null) {
			Actor.GetComponent<HandToControllerTracking>().OnAttach(leftHandOffset);
			Actor.transform.localPosition = leftHandOffset.localPosition;
            Actor.transform.localRotation = leftHandOffset.localRotation;
        }
	}

	public void ReAttach(Transform holster) {
		BeingHeld = false;
		// Reparenting first makes Holstered true before the hand is reattached.
		transform.parent = holster;


		if (Actor != null) {
			Actor.ResetHandModel(true);
			Attach();
		}
	}

	/// <summary>
	/// Unlike SoftDetach, this also marks the hand justReleased and starts the reattach delay.
	/// </summary>
	public void Detach() {
		Actor.ResetHandModel(true);
        Actor.justReleased = true;
		Actor = null;
		nextReAttach = Time.time + reAttachDelay;
	}

	public void SoftDetach() {
		Actor.ResetHandModel(true);
		Actor = null;
	}

	public void Holster() {
		BeingHeld = false;
		dropped = false;
		sidearmAnim.SetBool("SwordOut", false);
		fauxFront.SetActive(false);

		foreach (Collider col in otherColliders) {
			col.enabled = false;
		}

		// Release adds a Rigidbody on a throw. Removing it here keeps a holstered gun from falling
		// under physics.
		if (rb != null) {
			Destroy(rb);
		}
	}

	private System.Collections.IEnumerator TimedGripEnable(float delay) {
		yield return new WaitForSeconds(delay);
	}
}
