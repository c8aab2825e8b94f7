/*
 * Trigger volume that plays shine effects: on the player bike's animator when the player or its
 * right hand enters, or on a traffic vehicle's windshield when traffic enters.
 */
using UnityEngine;

public class BikeReflectionTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.name == "right_hand")
        {
            Player.BikeAnim.SetTrigger("Shine");
        }
        else if (other.attachedRigidbody != null && other.attachedRigidbody.gameObject.tag == "Traffic")
        {
            // The sheen component is looked up on the parent of the rigidbody's transform, and
            // vehicles without one get no flash.
            var tws = other.attachedRigidbody.transform.parent.gameObject.GetComponent<TrafficWindowSheen>();

            if (tws != null)
                tws.WindshieldFlash();
        }
    }
}
