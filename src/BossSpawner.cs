using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.Utility;

public class BossSpawner : MonoBehaviour {
    // the radius used for checking if a boss can spawn where it wants to be
    [Tooltip("How big a radius must be clear where the boss is to spawn.")]
    public float bossSpawnCheckRadius = 4f;
    
    // invoked when the boss is finished spawning
    public UnityEvent onBossSpawn;

    // invoked when the boss is defeated
    public UnityEvent onBossDefeat;

    [Header("Debug Check")]
    public bool immediateDefeatCheck;

    // the boss as an enemy object
    private WaveEnemy bossEnemyProfile;
    
    // the boss object itself
    private GameObject bossEnemy;

    // the time to spawn the boss at
    private float spawnAt = -1f;

    // check if the boss has spawned yet
    private bool hasSpawned = false;

    // check if the boss defeat event was invoked yet
    private bool defeatInvoked = false;
    
    private void Start() {
        bossEnemyProfile = GetComponent<WaveEnemy>();

        // for testing the boss stats sheet
        if (immediateDefeatCheck) {
            Debug.LogError("DEBUG CHECK ON: Immediate boss defeat.");
            
            hasSpawned = true;
            defeatInvoked = true;
            onBossDefeat?.Invoke();
        }
    }

    private void Update() {
        // spawn the boss if the time has passed
        if (!hasSpawned && spawnAt > 0f && Time.time >= spawnAt) {
            hasSpawned = SpawnBoss();
        }
        // else, the boss is defeated when the boss object isn't active
        else if (!defeatInvoked && hasSpawned) {
            // A destroyed boss (null) or a deactivated one both count as defeated.
            if (bossEnemy == null || !bossEnemy.activeSelf) {
                defeatInvoked = true;

                onBossDefeat?.Invoke();
            }
        }
    }

    // when called, sets the boss time to a given time in seconds from now
    public void StartBossSpawnCountdown(float spawnDelay) {
        spawnAt = Time.time + spawnDelay;
    }
    
    // spawn a final boss enemy somewhere on the map
    private bool SpawnBoss() {
        // determine where to place the boss enemy on the path
        float placementDistance = Random.Range(bossEnemyProfile.spawnDistanceMin, bossEnemyProfile.spawnDistanceMax)
                                  + Player.Follower.DistanceOnPath;

        // get the path position and normal at the placement distance
        Vector3 pathPos = Player.PlayerPathCreator.path.GetPointAtDistance(placementDistance);
        Vector3 pathNormal = Player.PlayerPathCreator.path.GetNormalAtDistance(placementDistance).normalized;
        Vector3 pathDirection = Player.PlayerPathCreator.path.GetDirectionAtDistance(placementDistance).normalized;
        // The cross product gives the third axis, so the offset can be placed on the frame made of
        // normal, cross and direction.
        Vector3 pathCross = Vector3.Cross(pathDirection, pathNormal);

        // randomly decide a side of the path to place the object at (just set Normal to a value because our check
        // has not occured yet)
        if (bossEnemyProfile.flippableOffset && Random.Range(0f, 1f) < 0.5f) {
            pathNormal *= -1;
        }
            
        // determine spawn point of the boss: apply the offset, make sure it's clear of things to spawn on
        Vector3 placementOffset = pathNormal * bossEnemyProfile.spawnOffset.x +
                                  pathCross * bossEnemyProfile.spawnOffset.y +
                                  pathDirection * bossEnemyProfile.spawnOffset.z;
            
        // Any hit on noSpawnMask within 15 units along the path, with triggers included, blocks
        // this position.
        if (Physics.SphereCastNonAlloc(pathPos + placementOffset, bossSpawnCheckRadius, pathDirection,
            WaveHandler.spawnOverlaps, WaveHandler.AHEAD_CLEAR_DISTANCE, WaveHandler.noSpawnMask, QueryTriggerInteraction.Collide) > 0) {
            // try the opposite side if the check failed:
            // don't bother changing the normal like for normal enemies and just negate the x component
            if (bossEnemyProfile.flippableOffset) {
                // Only the world x is negated here; the offset is not rebuilt from a flipped
                // normal, so on a curved path this may not mirror it across the road.
                placementOffset = new Vector3(-placementOffset.x, placementOffset.y, placementOffset.z);
                    
                if (Physics.SphereCastNonAlloc(pathPos + placementOffset, bossSpawnCheckRadius, pathDirection,
                    WaveHandler.spawnOverlaps, WaveHandler.AHEAD_CLEAR_DISTANCE, WaveHandler.noSpawnMask, QueryTriggerInteraction.Collide) > 0) {
                    return false;
                }
            }
            else {
                return false;
            }
        }

        bossEnemy = WaveHandler.SpawnAndPlaceEnemy(bossEnemyProfile, placementDistance, placementOffset);

        onBossSpawn?.Invoke();
        return true;
    }
}
