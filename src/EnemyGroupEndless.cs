using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Utility;

// describes a group of enemies that spawn 
// this group terminates when all enemies have either been deactivated or destroyed
[System.Serializable]
public class EnemyGroupEndless {
    // the total strength of all the enemies that spawn pn this wave
    [Tooltip("The total strength of units that appear in this grouping.")]
    public float totalStrength = 5f;

    // the minimum strength a single unit should have
    [Tooltip("The minimum strength a single unit in the group can have.")]
    public float minUnitStrength = 1f;
    
    // the max strength a single unit should have
    [Tooltip("The max strength a single unit in the group can have.")]
    public float maxUnitStrength = 2f;
    
    // the time to wait between spawnsm in seconds
    [Tooltip("How long to wait between spawning each unit in the group.")]
    public float betweenSpawns = 1f;
    
    // the time to wait until we start spawning, in seconds
    [Tooltip("How long to wait before spawning the first unit in the group.")]
    public float initialDelay = 2.5f;

    // the time between spawns grows as the last spawn's strength to this power
    [HideInInspector]
    public float spawnTimeExponent;

    // the state of the group: whether it has started, finished or done nothing
    [HideInInspector] 
    public WaveState groupState;

    // all the enemies spawned by this group
    private List<GameObject> groupEnemies = new List<GameObject>();
    
    // the currently active enemies for this group, used for getting enemies & doing a reset
    private List<GameObject> activeEnemies = new List<GameObject>();
    
    // the remaining amount of strength in this wave
    private float remainingStrength;

    // the time the next enemy will be spawned at in seconds
    private float nextSpawn;

    private TimedObjectDestructor tod;


    // initial set-up for the group of enemies
    public void StartGroupSpawn() {
        groupState = WaveState.Started;
        remainingStrength = totalStrength;
        nextSpawn = Time.time + initialDelay;
    }

    // continue to spawn enemies / check if enemies are done
    public void ContinueSpawn() {
        if (Time.time >= nextSpawn) {
            // Spawning goes on until the strength budget is used up; only then is the group
            // checked for finishing.
            if (remainingStrength > 0f) {
                SelectEnemyForSpawning();
            }
            else {
                bool foundActiveEnemies = false;
                
                // if all enemies are either destroyed or deactivated,
                // the group ends
                foreach (GameObject enemy in groupEnemies) {
                    if (enemy != null && enemy.activeSelf) {
                        tod = enemy.GetComponent<TimedObjectDestructor>();
                        
                        // Enemies that are active but carry an enabled destructor flagged as
                        // inactive do not keep the group going.
                        if (tod == null || !tod.isActiveAndEnabled || !tod.flagAsInactiveEnemy) {
                            foundActiveEnemies = true;
                            break;
                        }
                    }
                }

                if (!foundActiveEnemies) {
                    groupState = WaveState.Finished;
                }
            }
        }
    }

    // get an enemy from the enemy lists
    // if the remaining strength is not enough to spawn an enemy at the min strength,
    // set it to 0 which should terminate things
    private void SelectEnemyForSpawning() {
        // Both limits are capped at the remaining strength, so the last pick can never use more
        // than is left; for example, with 1.5 left a range of 1 to 2 becomes 1 to 1.5.
        float minPickStrength = (minUnitStrength > remainingStrength) ? remainingStrength : minUnitStrength;
        float maxPickStrength = (maxUnitStrength > remainingStrength) ? remainingStrength : maxUnitStrength;
        WaveEnemy pick = EndlessWaveHandler.GetRandomPick(minPickStrength, maxPickStrength);

        // if no pick was found, make the strength 0
        if (pick != null) {
            // determine where to place the enemy on the path
            float placementDistance = Random.Range(pick.spawnDistanceMin, pick.spawnDistanceMax)
                                      + Player.Follower.DistanceOnPath;

            // get the path position and normal at the placement distance
            Vector3 pathPos = Player.PlayerPathCreator.path.GetPointAtDistance(placementDistance);
            Vector3 pathNormal = Player.PlayerPathCreator.path.GetNormalAtDistance(placementDistance).normalized;
            Vector3 pathDirection = Player.PlayerPathCreator.path.GetDirectionAtDistance(placementDistance).normalized;
            Vector3 pathCross = Vector3.Cross(pathDirection, pathNormal);

            // randomly decide a side of the path to place the object at (just set Normal to a value because our check
            // has not occured yet)
            if (pick.flippableOffset && Random.Range(0f, 1f) < 0.5f) {
                pathNormal *= -1;
            }
            
            // determine spawn point of the enemy: apply the offset, make sure it's clear of things to spawn on
            Vector3 placementOffset = pathNormal * pick.spawnOffset.x + 
                                      pathCross * pick.spawnOffset.y +
                                      pathDirection * pick.spawnOffset.z;
            // The gap to the next spawn is set before the clearance check, and a failed check then
            // replaces it with a shorter retry.
            nextSpawn = Time.time + betweenSpawns * Mathf.Pow(pick.strength, spawnTimeExponent);

            if (Physics.SphereCastNonAlloc(pathPos + placementOffset, WaveHandler.SPAWN_RADIUS, pathDirection,
                WaveHandler.spawnOverlaps, WaveHandler.AHEAD_CLEAR_DISTANCE, WaveHandler.noSpawnMask, QueryTriggerInteraction.Collide) > 0) {
                // try the opposite side if the check failed by flipping the normal
                if (pick.flippableOffset) {
                    // Unlike the boss, the offset here is rebuilt from the flipped normal.
                    pathNormal *= -1;
                    placementOffset = pathNormal * pick.spawnOffset.x + 
                                      pathCross * pick.spawnOffset.y +
                                      pathDirection * pick.spawnOffset.z;
                    
                    if (Physics.SphereCastNonAlloc(pathPos + placementOffset, WaveHandler.SPAWN_RADIUS, pathDirection,
                        WaveHandler.spawnOverlaps, WaveHandler.AHEAD_CLEAR_DISTANCE,
                        WaveHandler.noSpawnMask, QueryTriggerInteraction.Collide) > 0) {
                        nextSpawn = Time.time + 0.5f; // try again shortly
                        return;
                    }
                }
                else {
                    nextSpawn = Time.time + 0.5f; // try again shortly
                    return;
                }
            }

            pick.priority = false;
            // Strength is only taken once the spawn position is clear, so a blocked attempt uses
            // up no budget.
            remainingStrength -= pick.strength;

            GameObject pickObj = WaveHandler.SpawnAndPlaceEnemy(pick, placementDistance, placementOffset);
            
            groupEnemies.Add(pickObj);
        }
        else {
            // When no enemy fits the range, the budget is set to zero so the group can move on to
            // its finish check.
            remainingStrength = 0f;
        }
    }

    public List<GameObject> CurrentlyActiveEnemies() {
        // The same list is reused on every call, so callers should not keep it across calls.
        activeEnemies.Clear();

        foreach (GameObject obj in groupEnemies) {
            if (obj != null && obj.activeSelf) {
                activeEnemies.Add(obj);
            }
        }

        return activeEnemies;
    }
}
