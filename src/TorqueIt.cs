/*
 * On Awake, gives the attached Rigidbody a random spin impulse scaled by torqueIntensity.
 */
using UnityEngine;

public class TorqueIt : MonoBehaviour {

	public float torqueIntensity;

    private Rigidbody rb;

	// Use this for initialization
	void Awake () {
        rb = GetComponent<Rigidbody>();
		rb.AddTorque(Random.insideUnitSphere * torqueIntensity, ForceMode.Impulse);
	}
}
