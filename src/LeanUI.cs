/*
 * Copies leaningObject's world roll onto this object's local roll each frame, keeping the local
 * pitch and yaw.
 */
using UnityEngine;

public class LeanUI : MonoBehaviour {
	public Transform leaningObject;

	private void Update() {
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, leaningObject.eulerAngles.z);
	}
}
