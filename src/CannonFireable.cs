/*
 * Fires projectiles through the same aim, range and cooldown gate and the same alternating fire
 * points as the aiming fireable. Here the first shot is held back one full fireRate after Start,
 * and each spawned projectile is told through its Cannon component which fire point launched it.
 * Start must run before ReadyToFire, because nextFirePoint is only assigned there.
 */
using UnityEngine;

public class CannonFireable : Fireable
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

    void Start()
    {
        nextFirePoint = firePoint;
        // This means no shot can happen sooner than fireRate seconds after Start.
        nextFire = Time.time + fireRate;
    }

    public override bool ReadyToFire()
    {
        Vector3 targetDir = Player.CameraRig.transform.position - nextFirePoint.position;
        // This is the angle in degrees between the fire point's forward and the line to the camera
        // rig. For example, with maxFireAngle at 10, a target 15 degrees off-axis returns false
        // without using up the cooldown.
        if (Vector3.Angle(nextFirePoint.forward, targetDir) > maxFireAngle)
        {
            return false;
        }
        if (targetDir.magnitude > maxDistance)
        {
            return false;
        }

        // The cooldown is checked last, so a shot blocked by aim or range leaves nextFire
        // untouched.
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
        Component projectileSpawn = Instantiate(projectile, nextFirePoint.position, nextFirePoint.rotation);
        Rigidbody projRB = projectileSpawn.GetComponent<Rigidbody>();
        Vector2 circleVariance = Random.insideUnitCircle * (fireVariance / 45f);
        Vector3 randomForward = nextFirePoint.TransformDirection(Vector3.forward + Vector3.right * circleVariance.x + Vector3.up * circleVariance.y);
        Vector3 projectileForce = randomForward * this.projectileForce + (movementVelocity * projRB.mass);
        projRB.AddForce(projectileForce, ForceMode.Impulse);
        // Fired is called on the spawned object's Cannon component, so the projectile prefab has
        // to carry one.
        projectileSpawn.GetComponent<Cannon>().Fired(nextFirePoint);

        if (altFirePoint != null)
        {
            // The fire point is switched only after Fired, so the Cannon receives the point that
            // was actually used.
            nextFirePoint = nextFirePoint == firePoint ? altFirePoint : firePoint;
        }
    }
}
