/*
 * Deactivates this object once its Follower's wrapped path position is less than distance ahead of
 * the player's.
 */
using UnityEngine;

public class HideFollowerAtDistance : MonoBehaviour {
	public float distance;

	private Follower follower;

	private void Start() {
		follower = GetComponent<Follower>();
	}

	private void Update() {
		if (gameObject.activeSelf && follower.DistanceOnPath - Player.DistanceOnPath < distance) {
			gameObject.SetActive(false);
		}
	}
}
