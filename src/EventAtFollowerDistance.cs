/*
 * Invokes runAtDistance once, when the gap between this Follower's wrapped path position and the
 * player's drops below distance (negative gaps count); Reset rearms it.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventAtFollowerDistance : MonoBehaviour {
	public float distance;
	public UnityEvent runAtDistance;

	private Follower follower;
	private bool ran;

	private void Start() {
		follower = GetComponent<Follower>();
	}

	private void Update() {
		if (!ran && follower.gameObject.activeSelf && follower.DistanceOnPath - Player.DistanceOnPath < distance) {
			runAtDistance.Invoke();
			ran = true;
		}
	}

	public void Reset() {
		ran = false;
	}
}
