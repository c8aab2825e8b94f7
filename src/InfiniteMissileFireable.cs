/*
 * Launches missiles from a container on a cooldown, but only when a sphere cast ahead of the
 * launcher is clear. Start reads the clearance distance and layer mask from the prefab's Missile,
 * so the check matches the missile being fired. Fire plays the launch particles at the container,
 * spawns the missile as the container's child, tilts it by a random spread and hands it the
 * carrier velocity scaled by the multiplier.
 */
using UnityEngine;

public class InfiniteMissileFireable : Fireable
{
    public ParticleSystem launchParticles;
    public Transform missilePrefab;
    public Transform missileContainer;
    public float fireVariance = 0;
    [Tooltip("Used to push the missile further forward so it has time to aim.")]
    public float movementVelocityMultipier = 2f;


    Missile prefabMissileStats;
    RaycastHit[] blockage = new RaycastHit[1];

    void Start()
    {
        prefabMissileStats = missilePrefab.GetComponent<Missile>();
    }

    public override bool ReadyToFire()
    {
        // Because of short-circuiting, the sphere cast only runs once the cooldown is due.
        if (Time.time >= nextFire && ClearToLaunch())
        {
            nextFire = Time.time + fireRate;
            return true;
        }

        return false;
    }

    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        base.Fire(source, movementVelocity);
        launchParticles.transform.position = missileContainer.transform.position;
        launchParticles.Play();
        Transform missile = Instantiate(missilePrefab, missileContainer);

        Vector2 circleVariance = Random.insideUnitCircle * (fireVariance / 45f);
        Vector3 randomForward = missile.TransformDirection(Vector3.forward + Vector3.right * circleVariance.x + Vector3.up * circleVariance.y);
        // A maxRadiansDelta of 180 is more than any angle between two directions, so the missile
        // turns fully onto randomForward.
        missile.forward = Vector3.RotateTowards(missile.forward, randomForward, 180f, 0);
        missile.GetComponent<Missile>().FireZeMissile(movementVelocity * movementVelocityMultipier);
    }

    public bool ClearToLaunch()
    {
        // A radius-3 sphere starts 6 units ahead of the container and is cast forward, with
        // trigger colliders included. Zero hits means the path is clear.
        return Physics.SphereCastNonAlloc(missileContainer.transform.position + missileContainer.transform.forward * 6f, 3f, missileContainer.transform.forward, blockage, prefabMissileStats.neededLaunchClearance, prefabMissileStats.launchClearanceLayerMask, QueryTriggerInteraction.Collide) < 1;
    }
}
