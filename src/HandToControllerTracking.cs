/*
 * Makes a physical hand follow its tracked controller. Update reapplies the saved per-hand offset
 * to handController and caches its world pose. FixedUpdate then drives the rigidbody toward that
 * cached pose with velocity and distance-scaled drag, and snaps the hand there when it has lagged
 * too long and the spot is clear. In slow motion, in fixed scenes and while the hand is attached
 * to an interactable, the body is kinematic and the transform is set directly instead.
 * Interactables call OnAttach to hand control to an offset transform, and OnCollisionStay sets the
 * colliding flag that the next physics step reads.
 */
using UnityEngine;

public class HandToControllerTracking : MonoBehaviour {
	public Transform handController;
	public LayerMask collisionLayers;
	public Collider[] pointerColliders;
	[Tooltip("If we are in a non-moving scene this can be turned on since there is no motion to smooth.")] 
	public bool fixedLocation;
    public float maxAwayFromControllerTime = 1f;
	
	[Header("Clearance Detection Values")]
	public Vector3 handClearSphereOffset = new Vector3(0,0,-.02f);
	public float handClearSphereRadius = 0.12f;
	public Vector3 holdingGunClearSphereOffset = new Vector3(0,0.01f,0.16f);
	public float holdingGunClearSphereRadius = 0.28f;
	/// <summary>
	/// Length 1 is enough because only whether anything overlaps matters, so the count is 0 or 1.
	/// </summary>
	private Collider[] overlaps = new Collider[1]; // sphereCast non-allocating collection

    // last transform of hand controller
	private Vector3 latestHandPosition = Vector3.zero;
	private Quaternion latestHandRotation = Quaternion.identity;
	
	// Hand follow constants and scalors
	private const float FOLLOW_SPEED = 150f;			// max speed that the hands can move toward the controller position

	/// <summary>
	/// This is a squared distance, so the cutoff is 0.2 units between the hand and the controller.
	/// </summary>
	private const float NO_FRIC_SQ_DIST = 0.04f;		// if distance between hand transform and controller is 
														// greater than sq dist, no friction from rigidbody
	
	private const float DRAG_MULTIPLIER = 25f;			// factor applied to drag power (sq distance)
	private const float COLLIDING_DRAG_MULTIPLIER = 25f;
	private const float COLLIDING_ROTATE_SPEED = 10f;
	
	// runtime variables;
	private Collider boxCollider;
	private Rigidbody rb;

	private Hand hand;
	private Transform attachedOffset;
	private Animator handAnim;
    private bool colliding;

    // amount of time the hands have been away from controller and we aren't bypassing verification to keep up with the controller at all times
    private float timeSinceNearController;

    /// <summary>
    /// Reads the offsets from save data on every call, so changed calibration values take effect on
    /// the next frame.
    /// </summary>
    private void SetHandOffset() {
        Vector3 leftHandOffset = new Vector3(DataManager.saveData.leftHandXOffset, DataManager.saveData.leftHandYOffset, DataManager.saveData.leftHandZOffset);
        Vector3 rightHandOffset = new Vector3(DataManager.saveData.rightHandXOffset, DataManager.saveData.rightHandYOffset, DataManager.saveData.rightHandZOffset);
        handController.localPosition = hand.isRightHand ? rightHandOffset : leftHandOffset;

        Vector3 leftHandRot = new Vector3(DataManager.saveData.leftHandXRotation, DataManager.saveData.leftHandYRotation, DataManager.saveData.leftHandZRotation);
        Vector3 rightHandRot = new Vector3(DataManager.saveData.rightHandXRotation, DataManager.saveData.rightHandYRotation, DataManager.saveData.rightHandZRotation);
        handController.localRotation = Quaternion.Euler(hand.isRightHand ? rightHandRot : leftHandRot);
    }

	private void Awake() {
		rb = GetComponent<Rigidbody>();
		boxCollider = GetComponent<BoxCollider>();
		hand = GetComponent<Hand>();

		handAnim = GetComponentInChildren<Animator>();

        SetHandOffset();
        // Starting at the controller pose keeps the first physics step from dragging the hand
        // across the scene.
        transform.position = handController.position;
        transform.rotation = handController.rotation;
	}

    private void Update() {
        SetHandOffset();

        if (hand.HasInputFocus()) {
            if (hand.AttachedTo && attachedOffset != null) {
                transform.localPosition = attachedOffset.localPosition;
                transform.localRotation = attachedOffset.localRotation;
            }

            // The pose is cached here and consumed in FixedUpdate, so physics chases the latest
            // controller pose read in Update.
            latestHandPosition = handController.position;
            latestHandRotation = handController.rotation;
            if (Slomo.State != SlowMotionState.Normal || fixedLocation) {
                // A kinematic, frozen body lets the direct transform writes below move the hand
                // without physics pushing back. FixedUpdate undoes this once normal speed returns.
                if (!rb.isKinematic) {
                    rb.isKinematic = true;
                    rb.constraints = RigidbodyConstraints.FreezeAll;
                }
                if (hand.AttachedTo && attachedOffset != null) {
                    transform.localPosition = attachedOffset.localPosition;
                    transform.localRotation = attachedOffset.localRotation;
                } else {
                    transform.position = handController.position;
                    transform.rotation = handController.rotation;
                }
            }
        }
    }

    private void FixedUpdate() {
        // Physics following runs only for a free hand at normal speed. The attached, slowed and
        // fixed cases are handled in Update.
        if (!hand.AttachedTo && Slomo.State == SlowMotionState.Normal && !fixedLocation) {
            if (rb.isKinematic) {
                boxCollider.enabled = true;
                rb.isKinematic = false;
                rb.constraints = RigidbodyConstraints.None;
            }

            Vector3 delta = latestHandPosition - transform.position;
            float sqDist = delta.sqrMagnitude;

            // update drag coefficent (more drag when close to remove jitter)
            if (sqDist > NO_FRIC_SQ_DIST) {
                rb.drag = 0;
                timeSinceNearController += Time.fixedDeltaTime;
            } else {
                // Drag ramps linearly from 0 at 0.2 units to 25 at zero distance. At 0.1 units
                // sqDist is 0.01, which gives 25 * 0.03 / 0.04 = 18.75.
                rb.drag = (colliding ? DRAG_MULTIPLIER : DRAG_MULTIPLIER) * (NO_FRIC_SQ_DIST - sqDist) / NO_FRIC_SQ_DIST;
                timeSinceNearController = 0f;
            }

            // if we have been away from controller for more than max, and we aren't close at all (for wall pushing), and no objects are in our way, snap to controller, otherwise, lerp toward controller
            if (timeSinceNearController > maxAwayFromControllerTime && hand.IsTracking()) {
                int overlapCount;
                // A hand gripping a sidearm checks a larger sphere set 0.16 forward, so the gun's
                // volume must be clear as well as the hand's.
                if (hand.GrippedObject.Contains("Sidearm")) {
                    overlapCount = Physics.OverlapSphereNonAlloc(latestHandPosition + holdingGunClearSphereOffset, holdingGunClearSphereRadius, overlaps, collisionLayers, QueryTriggerInteraction.Ignore);
                } else {
                    overlapCount = Physics.OverlapSphereNonAlloc(latestHandPosition + handClearSphereOffset, handClearSphereRadius, overlaps, collisionLayers, QueryTriggerInteraction.Ignore);
                }
                // Snapping also resets the timer, so another snap needs another full
                // maxAwayFromControllerTime spent away.
                if (overlapCount == 0) {
                    rb.MovePosition(latestHandPosition);
                    rb.MoveRotation(latestHandRotation);
                    timeSinceNearController = 0f;
                } else {
                    // Within 1 unit, speed is proportional to distance: 0.1 units gives 15
                    // units/s. Beyond 1 unit the direction is normalized, which caps the speed at
                    // FOLLOW_SPEED.
                    Vector3 vel = (sqDist > 1f) ? delta.normalized : delta;
                    rb.velocity = vel * FOLLOW_SPEED;
                }
            } else {
                Vector3 vel = (sqDist > 1f) ? delta.normalized : delta;
                rb.velocity = vel * FOLLOW_SPEED;
            }

            // colliding was set by OnCollisionStay after the previous physics step. It is cleared
            // here and set again only if contact continues, so the slow rotation lasts only while
            // the hand is touching something.
            if (!colliding) {
                rb.freezeRotation = false;
                rb.MoveRotation(latestHandRotation);
            } else {
                rb.freezeRotation = true;
                // Each step closes fixedDeltaTime * 10 of the remaining angle, for example 0.2 of
                // it at a 0.02 s step.
                rb.MoveRotation(Quaternion.Lerp(transform.rotation, latestHandRotation, Time.fixedDeltaTime * COLLIDING_ROTATE_SPEED));
                colliding = false;
            }
        }
    }

    /// <summary>
    /// Swaps the hand's box collider for the pointer colliders. DisablePointerColliders reverses
    /// the swap.
    /// </summary>
    public void EnablePointerColliders() {
        boxCollider.enabled = false;
        foreach (Collider col in pointerColliders) {
            col.enabled = true;
        }
    }

    public void DisablePointerColliders() {
        boxCollider.enabled = true;
        foreach (Collider col in pointerColliders) {
            col.enabled = false;
        }
    }

    /// <summary>
    /// Disables the collider and freezes the body so the hand stays where the offset puts it. While
    /// hand.AttachedTo is set, FixedUpdate skips the hand and Update keeps copying the offset's
    /// local pose.
    /// </summary>
    public void OnAttach(Transform offset) {
        attachedOffset = offset;
        boxCollider.enabled = false;
        rb.isKinematic = true;
        rb.constraints = RigidbodyConstraints.FreezeAll;
        if (attachedOffset != null) {
            transform.localPosition = attachedOffset.localPosition;
            transform.localRotation = attachedOffset.localRotation;
        }
    }

    public void ResetTracking() {
        // Snaps to the controller only when the hand is free or has no offset, so an attached hand
        // keeps its offset pose.
        if (!hand.AttachedTo || attachedOffset == null) {
            transform.position = handController.position;
            transform.rotation = handController.rotation;
        }
    }

    private void OnCollisionStay(Collision collision) {
        colliding = true;
    }
}
