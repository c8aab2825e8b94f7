/*
 * Sets its Follower's speed to zero in every frame where the follower's wrapped path position is
 * less than distance ahead of the player's.
 */
using UnityEngine;

public class StopFollowerAtDistance : MonoBehaviour {
	public float distance;

	private Follower follower;

	private void Start() {
		follower = GetComponent<Follower>();
	}

	private void Update() {
		if (follower.gameObject.activeSelf && follower.DistanceOnPath - Player.DistanceOnPath < distance) {
			follower.speed = 0;
		}
	}
}
