/*
 * Turns this object to face alignToPoint every frame, in LateUpdate so it runs after the frame's
 * animation and movement updates.
 */
using UnityEngine;

public class AlignTorso : MonoBehaviour {
	public Transform alignToPoint;

	private void LateUpdate() {
		transform.LookAt(alignToPoint);
	}
}
