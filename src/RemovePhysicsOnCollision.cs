/*
 * On its first collision, the object removes its own Rigidbody and Collider, so physics no longer
 * moves it or collides with it.
 */
using UnityEngine;

public class RemovePhysicsOnCollision : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        Collider col = GetComponent<Collider>();

        if (rb != null)
        {
            Destroy(rb);
        }

        if (col != null)
        {
            Destroy(col);
        }
    }
}
