/*
 * Fires a container of several projectiles at once on a plain cooldown, with no aim or range
 * check. One random direction is drawn per volley, and every child rigidbody of the spawned
 * container gets the same impulse, so the cluster keeps its formation.
 */
using UnityEngine;

public class ClusterFireable : Fireable
{
    public Transform firePoint;
    public Transform projectileContainer;
    public float firingForce = 5f;
    [Tooltip("Max angle from forward a fired projectile can go.")]
    public float fireVariance = 0;

    public override bool ReadyToFire()
    {
        if (Time.time >= nextFire)
        {
            nextFire = Time.time + fireRate;
            return true;
        }

        return false;
    }

    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        base.Fire(source, movementVelocity);
        Transform spawnContainer = Instantiate(projectileContainer, firePoint.position, firePoint.rotation);
        
        Vector2 circleVariance = Random.insideUnitCircle * (fireVariance / 45f);
        Vector3 randomForward = firePoint.TransformDirection(Vector3.forward + Vector3.right * circleVariance.x + Vector3.up * circleVariance.y);

        // Iterating a Transform visits only its direct children, and each one needs a Rigidbody.
        foreach (Transform projectile in spawnContainer)
        {
            Rigidbody projRB = projectile.GetComponent<Rigidbody>();
            Vector3 projectileForce = randomForward * firingForce + (movementVelocity * projRB.mass);
            projRB.AddForce(projectileForce, ForceMode.Impulse);
        }
    }
}
