/*
 * Spawns a projectile at the launcher with a power-up prefab parented to it, and sets the power-up
 * to the configured type. It then throws the projectile with an impulse toward a point ahead on
 * the player's path, adds the follower's movement force, and counts each launch against maxSpawns.
 */
using UnityEngine;

public class PowerUpLauncher : MonoBehaviour
{
    private const float FORCE_TO_DIST_MULTIPLIER = 2.0f;
    public PowerUpType powerupType = PowerUpType.None;      // the type of power up the object will launch
    public Transform powerupProjectile;
    public Transform powerupPrefab;
    public Vector2 launchForceRange;
    public Vector2 verticalLaunchAngleRange;
    public Vector2 horizontalLaunchAngleRange;
    [Tooltip("How many power ups this launcher can spawn. If 0 or less will launch unlimited number of times.")]
    public int maxSpawns;
    public Follower follower;
    public Transform movingObject;

    private int launched;

    public void LaunchPowerUp()
    {
        // A type of None disables launching, and a maxSpawns of 0 or less means no limit.
        if (powerupType == PowerUpType.None || (maxSpawns > 0 && launched >= maxSpawns))
        {
            return;
        }
        Transform powerupLaunch = Instantiate(powerupProjectile, transform.position, Quaternion.identity);
        Transform powerup = Instantiate(powerupPrefab, powerupLaunch);
        powerup.GetComponentInChildren<PowerUp>().type = powerupType;
        Rigidbody rb = powerupLaunch.GetComponent<Rigidbody>();
        float launchForce = Random.Range(launchForceRange.x, launchForceRange.y);
        // Angles are divided by 45, so 45 degrees adds a sideways part as large as the forward
        // part; 22.5 gives 0.5.
        float horizontalLaunchVar = Random.Range(horizontalLaunchAngleRange.x, horizontalLaunchAngleRange.y) / 45.0f;
        float verticalLaunchVar = Random.Range(verticalLaunchAngleRange.x, verticalLaunchAngleRange.y) / 45.0f;
        // Aims at a point launchForce times 2 past the follower's path distance; a force of 10
        // aims 20 units ahead.
        Vector3 forwardLaunchVel = (Player.PlayerPathCreator.path.GetPointAtDistance(follower.DistanceOnPath +
            launchForce * FORCE_TO_DIST_MULTIPLIER) - transform.position).normalized;
        // Crossing with world up gives a horizontal sideways axis, and crossing with world right
        // gives the vertical offset axis.
        Vector3 launchVel = forwardLaunchVel +
            Vector3.Cross(forwardLaunchVel, Vector3.up) * horizontalLaunchVar +
            Vector3.Cross(forwardLaunchVel, Vector3.right) * verticalLaunchVar;
        rb.AddForce(launchVel * launchForce + follower.MovementForce, ForceMode.Impulse);
        launched++;
    }
}
