/*
 * A grabbable knob that moves inside a box in its parent's space and reports its position as a
 * Vector2. Activation parents the hand to the knob. While active, Update moves the knob to the
 * controller and clamps each local axis between minPosition and maxPosition. At most every 0.1 s
 * it invokes onSliderChange with local x and z mapped into minNormal..maxNormal, and
 * SetSliderPositionFromNormal performs the reverse mapping.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class SliderResult: UnityEvent<Vector2> { }

public class InteractableSlider : Interactable {
	private const float UPDATE_INTERVAL = 0.1f;
	private const float REATTACH_DELAY = 0.25f;
	public Vector3 minPosition;
	public Vector3 maxPosition;
	[Range(0f, 1f)] public float minNormal;
	[Range(0f, 1f)] public float maxNormal = 1f;
	
	public Transform rightHandOffset;
	public Transform leftHandOffset;
	public SliderResult onSliderChange;

	// private
	private float lastUpdate;
	private HandToControllerTracking actorTracking;
	/// <summary>
	/// Activation is tracked by holding the hand's tracking component, which Attach sets and
	/// OnDeactivate clears.
	/// </summary>
	private bool Activated {
		get {
			return actorTracking != null;
		}
	}

	private void Awake() {
		if (maxNormal < minNormal) {
			Debug.LogError("InteractableSlider " + gameObject.name + " Max Normal must be larger than Min Normal.");
			maxNormal = 1f;
			minNormal = 0f;
		}
	}

	private void Update() {
		if (Activated) {
			transform.position = actorTracking.handController.position;
			float x = Mathf.Clamp(transform.localPosition.x, minPosition.x, maxPosition.x);
			float y = Mathf.Clamp(transform.localPosition.y, minPosition.y, maxPosition.y);
			float z = Mathf.Clamp(transform.localPosition.z, minPosition.z, maxPosition.z);
			transform.localPosition = new Vector3(x, y, z);

			// lastUpdate holds the next allowed time, so events fire no more often than every
			// UPDATE_INTERVAL while dragging.
			if (Time.time >= lastUpdate) {
				lastUpdate = Time.time + UPDATE_INTERVAL;
				SliderChange();
			}
		}
	}

	public void SetSliderPositionFromNormal(Vector2 normal) {
		// Maps a value in minNormal..maxNormal back to 0..1 and then into the box, with normal.y
		// driving local z. With minNormal 0.2, maxNormal 1 and normal.x 0.6, normX is 0.5 and x
		// lands midway.
		float normX = (normal.x - minNormal) / (maxNormal - minNormal);
		float normY = (normal.y - minNormal) / (maxNormal - minNormal);
		float x = (normX * (maxPosition.x - minPosition.x)) + minPosition.x;
		float z = (normY * (maxPosition.z - minPosition.z)) + minPosition.z;
		transform.localPosition = new Vector3(x, transform.localPosition.y, z);
	}

	protected override void OnActivate() {
		Attach();
	}

	protected override void OnDeactivate() {
		Detach();
		actorTracking = null;
		// The event is sent after tracking is cleared, so the final position is reported even
		// inside the throttle interval.
		SliderChange();
	}

	private void Attach() {
		Actor.transform.SetParent(transform);

		Actor.handAnimator.SetBool("Drive", false);
		Actor.handAnimator.SetBool("Gun", false);
		Actor.handAnimator.SetBool("Grenade", false);
		Actor.handAnimator.SetBool("Pinch", true);

		actorTracking = Actor.transform.GetComponent<HandToControllerTracking>();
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

	private void Detach() {
		Actor.handAnimator.SetBool("Pinch", false);
		Actor.ResetHandModel(true);
        Actor.justReleased = true;
		// Sets Handlegun's shared reattach timer, so a hand letting go of the slider cannot
		// reattach to a holstered gun for 0.25 s.
		Handlegun.nextReAttach = Time.time + REATTACH_DELAY;
	}

	private void SliderChange() {
		if (onSliderChange != null) {
			onSliderChange.Invoke(NormalizedPosition());
		}
	}

	private Vector2 NormalizedPosition() {
		float x = 0;
		float y = 0;

		// An axis with a zero or reversed span reports 0. With minPosition.x 0, maxPosition.x 0.4,
		// local x 0.1, minNormal 0.2 and maxNormal 1, x becomes 0.25 and then 0.4.
		if ((maxPosition.x - minPosition.x) > 0) {
			x = (transform.localPosition.x - minPosition.x) / (maxPosition.x - minPosition.x);
			x = Mathf.Lerp(minNormal, maxNormal, x);
		}
		if ((maxPosition.z - minPosition.z) > 0) {
			y = (transform.localPosition.z - minPosition.z) / (maxPosition.z - minPosition.z);
			y = Mathf.Lerp(minNormal, maxNormal, y);
		}
		return new Vector2(x, y);
	}



	public override void TriggerDown(float triggerWeight) {
		// Do nothing
	}

	public override void TriggerUp() {
		// Do nothing
	}

	protected override void OnApproachedBy(Hand actor) {
		Highlight(true);
	}

	protected override void OnRetreatFrom(Hand actor) {
		Highlight(false);
	}

	protected override void OnTouched(Hand actor) {
	}
}
