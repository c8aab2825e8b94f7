/*
 * Fires single rigidbody projectiles toward the player's camera rig, gating each shot on aim
 * angle, range and the inherited cooldown. ReadyToFire reads WithinAimAngle first, which caches
 * the direction to the target in targetDir; the range check then reuses that vector, so the two
 * checks must stay in this order. Fire spawns a projectile with a small random spread and, when a
 * second fire point is set, alternates between the two.
 */
using UnityEngine;

public class AimingProjectileFireable : Fireable
{
    public Transform firePoint;
    [Tooltip("An optional secondary fire point. Every other shot originates from here instead.")]
    public Transform altFirePoint;
    public Transform projectile;
    [Tooltip("Max angle from forward a fired projectile can go.")]
    public float fireVariance = 0.5f;
    public float projectileForce = 5f;

    [Tooltip("Fireable will wait to fire until the angle to the target is under this value.")]
    public float maxFireAngle = 10f;

    [Tooltip("Fireable will not attempt to fire if target is outside this range.")]
    public float maxDistance = 65f;

    Transform nextFirePoint;
    bool initialized;
    Vector3 targetDir;

    public bool WithinAimAngle
    {
        get
        {
            // Initialization is lazy because this property can be read before Start has run, when
            // nextFirePoint would still be null.
            if (!initialized) { Initialize(); }
            // The direction is stored in a field so ReadyToFire can test distance without
            // computing it again.
            targetDir = Player.CameraRig.transform.position - nextFirePoint.position;
            return Vector3.Angle(nextFirePoint.forward, targetDir) <= maxFireAngle;
        }
    }

    void Start()
    {
        if (!initialized) { Initialize(); }
    }

    void Initialize()
    {
        nextFirePoint = firePoint;
        initialized = true;
    }

    public override bool ReadyToFire()
    {
        if (!initialized) { Initialize(); }

        if (!WithinAimAngle)
        {
            return false;
        }
        // targetDir holds the value set by the WithinAimAngle read just above.
        if (targetDir.magnitude > maxDistance)
        {
            return false;
        }

        if (Time.time >= nextFire)
        {
            // The cooldown only advances when a shot is granted, so failed aim or range checks
            // never delay the next attempt.
            nextFire = Time.time + fireRate;
            return true;
        }

        return false;
    }

    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        base.Fire(source, movementVelocity);

        Rigidbody projRB = Instantiate(projectile, nextFirePoint.position, nextFirePoint.rotation).GetComponent<Rigidbody>();
        // The unit-circle sample is scaled by fireVariance / 45. With the default 0.5, each
        // lateral offset is at most about 0.011 of the forward unit vector, which is well under
        // one degree.
        Vector2 circleVariance = Random.insideUnitCircle * (fireVariance / 45f);
        Vector3 randomForward = nextFirePoint.TransformDirection(Vector3.forward + Vector3.right * circleVariance.x + Vector3.up * circleVariance.y);
        // Adding the carrier's velocity times the projectile mass as an impulse changes the
        // projectile's velocity by exactly that carrier velocity, so the shot inherits the
        // shooter's motion.
        Vector3 projectileForce = randomForward * this.projectileForce + (movementVelocity * projRB.mass);
        projRB.AddForce(projectileForce, ForceMode.Impulse);

        if (altFirePoint != null)
        {
            // Without an alternate point, nextFirePoint stays on firePoint for every shot.
            nextFirePoint = nextFirePoint == firePoint ? altFirePoint : firePoint;
        }
    }
}
