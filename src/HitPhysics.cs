/*
 * Pushes an object away when it is hit, applying an impulse at the hit point. Start caches any
 * existing rigidbody, and GotHit adds and configures one on the first hit if none was found.
 */
using UnityEngine;

public class HitPhysics : MonoBehaviour
{
    [Tooltip("If true, the physics force is multiplied by the hit damage.")]
    public bool multipliedByDamage = false;
    public float physicsForce = 1.0f;
    [Tooltip("If true, the rigidbody will be created at time of hit. Used for pickupables that also need to be hitable.")]
    public float createdRbMass = 1.0f;
    private Rigidbody rb;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();

    }
    public void GotHit(HitData hitData)
    {
        // The added rigidbody is stored in rb, so later hits reuse it.
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody>();
            rb.mass = createdRbMass;
            rb.drag = 0.1f;
            rb.angularDrag = 0.01f;
            rb.constraints = RigidbodyConstraints.None;
            rb.useGravity = true;
            rb.isKinematic = false;
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
        }

        // With physicsForce 2 and hitDamage 5, enabling multipliedByDamage scales hitDirection by
        // 10; an unnormalized direction also scales the force.
        Vector3 force = physicsForce * hitData.hitDirection * (multipliedByDamage ? hitData.hitDamage : 1);

        // Applying the force off-centre at hitLocation also makes the object spin.
        rb.AddForceAtPosition(force, hitData.hitLocation, ForceMode.Impulse);
    }
}
