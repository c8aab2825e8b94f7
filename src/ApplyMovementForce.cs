/*
 * At start, launches the attached Rigidbody with an impulse taken from the referenced
 * EnemyMovement's MovementForce, and can also give it a random spin.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ApplyMovementForce : MonoBehaviour {
    public EnemyMovement mover;
    [Tooltip("Can also apply a torque to spin the object.")]
    public float appliedTorqueForce;

    private void Start()
    {
        Rigidbody rb = GetComponent<Rigidbody>();

        // Multiplying by mass makes the velocity change equal MovementForce whatever the body's
        // mass.
        rb.AddForce(mover.MovementForce * rb.mass, ForceMode.Impulse);

        // A zero or negative torque skips the random spin.
        if (appliedTorqueForce > 0)
            rb.AddTorque(Random.insideUnitSphere * appliedTorqueForce, ForceMode.Impulse);
    }
}
