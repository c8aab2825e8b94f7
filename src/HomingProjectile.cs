/*
 * Steers toward a target each physics step and pushes itself forward with a constant force.
 * Player-fired shots follow Sidearm.LastAimTarget; all others follow the player's bike.
 */
using UnityEngine;

public class HomingProjectile : Projectile
{
    [Header("Homing Variables")]
    public Vector3 lookOffset;
    public float aimSpeed;
    public float forwardForce;
    public bool lockZ;
    public bool stopHomingOnHit;

    float normalizedForce;
    Transform homingTarget;
    private void Awake()
    {
        if (playerFired)
            homingTarget = Sidearm.LastAimTarget;
        else
            homingTarget = Player.Bike.transform;
    }

    protected override void Start()
    {
        base.Start();
        // Dividing by the squared fixed step scales the inspector value: with a 0.02 s step, a
        // forwardForce of 1 becomes 2500.
        normalizedForce = forwardForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
    }

    protected override void Update()
    {
        base.Update();
        // Lets a player-fired shot pick up an aim target that was missing at Awake or was lost
        // later.
        if (playerFired && homingTarget == null && Sidearm.LastAimTarget != null)
            homingTarget = Sidearm.LastAimTarget;
    }

    void FixedUpdate()
    {
        if (homingTarget != null)
        {
            if (!registeredHit || !stopHomingOnHit)
            {
                Quaternion newRotation = Quaternion.LookRotation(homingTarget.TransformPoint(lookOffset) - transform.position);
                if (lockZ)
                    newRotation = Quaternion.Euler(newRotation.eulerAngles.x, newRotation.eulerAngles.y, transform.rotation.eulerAngles.z);
                // The lerp factor is fixedDeltaTime times aimSpeed, so an aimSpeed of 5 at a 0.02
                // s step closes 10% of the remaining turn each step.
                transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, Time.fixedDeltaTime * aimSpeed);
            }
        }

        rb.AddForce(transform.forward * normalizedForce);
    }
}
