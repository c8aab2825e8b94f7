/*
 * Spawns a projectile at the fire point and launches it with a single impulse.
 */
using UnityEngine;

public class ProjectileFireable : Fireable
{
	public Transform firePoint;
	public Transform projectile;
	public float projectileForce = 5f;
	[Tooltip("Max angle from forward a fired projectile can go.")]
	public float fireVariance;

	// Tells if the projectile fireable is ready to fire or not.
	public override bool ReadyToFire()
    {
		if (Time.time >= nextFire)
		{
			nextFire = Time.time + fireRate;
			return true;
		}
		return false;
	}

    // Plays sound and fires a projectile.
    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        base.Fire(source, movementVelocity);

        Rigidbody projectileBody = Instantiate(projectile, firePoint.position, firePoint.rotation).GetComponent<Rigidbody>();
		// fireVariance 45 allows a sideways offset up to 1, which is about 45 degrees off forward.
		Vector2 variance = Random.insideUnitCircle * (fireVariance / 45f);
		// Velocity times mass passes the shooter's motion on to the projectile; the aim vector is
		// not normalised.
		Vector3 projectileForward = firePoint.TransformDirection(Vector3.forward + Vector3.right * variance.x + Vector3.up * variance.y) * projectileForce + movementVelocity * projectileBody.mass;
		projectileBody.AddForce(projectileForward, ForceMode.Impulse);

    }
}
