/*
 * Lets an object be carried in a hand and thrown on release. While it is held, FixedUpdate pins it
 * at the negated hand offset and pushes a sample of position, controller velocity and time into a
 * fixed-length history. Release turns that history into a weighted velocity, adds the bike's
 * forward motion and gives the object a Rigidbody. Pickup parents the object to the hand, removes
 * the body and resets the history.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackInfo {
	public Vector3 position;
	public Vector3 velocity;
	public float time;
	public bool tracked;

	public TrackInfo(Vector3 position, Vector3 velocity, float time, bool tracked) {
		this.position = position;
		this.velocity = velocity;
		this.time = time;
		this.tracked = tracked;
	}
}

// doing pickupables different because of their link to actor tracking
public abstract class Pickupable : Interactable {
	private const float BIKE_VELOCITY_MODIFIER = 1f;
    private static int trackFrames = 6;
    private static float trackFrameDecay = 2f;

    public Transform rightHandOffset;
	public Transform leftHandOffset;

	public float mass = 1f;	

	public bool dropped { get; protected set; }
	protected Rigidbody rb;
	/// <summary>
	/// Newest sample first. ResetTrackInfo fills the list to trackFrames entries, and AddTrackInfo
	/// keeps that length by inserting one and removing one.
	/// </summary>
	private List<TrackInfo> trackInfo = new List<TrackInfo>();
	protected Quaternion lastRotation = Quaternion.identity;

	protected virtual void Start() {
		ResetTrackInfo();
	}

	protected virtual void FixedUpdate()
    {
		PositionAndTrack();
	}

	protected override void OnActivate() {
		Pickup();
	}

	protected void PositionAndTrack() {
		if (Actor != null) {
			if (Actor.isRightHand && rightHandOffset != null) {
				// The offset is negated because Attach-style offsets place the hand relative to
				// the object, while here the object is placed relative to the hand.
				transform.localPosition = -rightHandOffset.localPosition;
				transform.localRotation = rightHandOffset.localRotation;
			} else if (leftHandOffset != null) {
				transform.localPosition = -leftHandOffset.localPosition;
				transform.localRotation = leftHandOffset.localRotation;
			} else {
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
			}
			
			AddTrackInfo(Actor.IsTracking());
		}
	}

	protected void Release() {
		Vector3 posVel = Vector3.zero;
		Vector3 avgPos = Vector3.zero;
		float avgTime = 0f;

		// determine total decay weight
		float totalWeight = 0;
		for (int i = 0; i < trackInfo.Count; i++) {
			// Weights are 2^|i-3|, since trackFrames / 2 is the integer 3, so index 3 counts most.
			// For six samples the 1/weight terms sum to 2.625.
			float weight = Mathf.Pow(trackFrameDecay, Mathf.Abs(i - trackFrames / 2));
			if (trackInfo[i].tracked == true) {
				posVel += trackInfo[i].velocity / weight;
				avgPos += trackInfo[i].position / weight;
				avgTime += trackInfo[i].time / weight;
			}
			// Untracked samples still add to totalWeight, so lost tracking lowers the throw speed.
			totalWeight += 1 / weight;
		}
		// The weighted sum is rescaled by 3 / totalWeight and capped at 150.
		float scaledMag = Mathf.Clamp(posVel.magnitude * (trackFrames / 2) / totalWeight, 0f, 150f);

		avgPos /= totalWeight;
		avgTime /= totalWeight;

		if (rb == null) {
			rb = gameObject.AddComponent<Rigidbody>();
		}
		rb.mass = mass;
		rb.drag = 0.1f;
		rb.angularDrag = 0.01f;
		rb.constraints = RigidbodyConstraints.None;
		rb.useGravity = true;
		rb.isKinematic = false;
		rb.interpolation = RigidbodyInterpolation.Interpolate;
		rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

        Vector3 bikeVelocity = Player.Follower.speed * Player.Follower.transform.forward;

        // Turns the velocity direction from the follower's local frame into world space and keeps
        // scaledMag as its length.
        posVel = Player.Follower.transform.TransformDirection(posVel.normalized) * scaledMag;

        // Advances one frame with p += v·dt + g·dt²/2, so the thrown object starts ahead of where
        // the hand was.
        transform.position += (posVel + (bikeVelocity * BIKE_VELOCITY_MODIFIER)) * Time.deltaTime + Physics.gravity * Time.deltaTime * Time.deltaTime / 2.0f;
		rb.velocity = posVel + bikeVelocity + Physics.gravity * Time.fixedDeltaTime;
		rb.AddTorque((transform.forward + transform.right) * 1000);
	}

	protected void Pickup() {
		Actor.ResetHandModel(false);
		
		transform.SetParent(Actor.transform);
		
		if (rb != null) {
			Destroy(rb);
		}
		ResetTrackInfo();
    }

	protected void AddTrackInfo(bool tracked) {
		trackInfo.Insert(0, new TrackInfo(transform.position, Actor.ControllerLocalVelocity(), Time.time, tracked));
		trackInfo.RemoveAt(trackInfo.Count - 1);
		
		lastRotation = transform.rotation;
	}

	protected void ResetTrackInfo() {
		trackInfo.Clear();
		for (int i = 0; i < trackFrames; i++) {
			trackInfo.Add(new TrackInfo(transform.position, Vector3.zero, Time.time, false));
		}
		lastRotation = Quaternion.identity;
	}
}
