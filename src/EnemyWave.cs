/*
 * Models a wave as an ordered array of enemy groups, each spending a strength budget on randomly
 * picked enemies. The owner calls StartWave, then ContinueWave every frame. ContinueWave handles
 * only the group at CurrentGroup: it starts that group, continues its spawning, or moves past it
 * once it is Finished. After the last group it puts the wave in Lull. A group spawns on a timer
 * until its budget is spent or no enemy fits, then stays Started until none of its enemies still
 * counts as active. Picking, collision checks and instantiation go through WaveHandler's static
 * members.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Utility;
using PathCreation;

/// <summary>
/// Shared by waves and groups. Groups only move through NotStarted, Started and Finished; Lull
/// marks the whole wave once its last group is done.
/// </summary>
public enum WaveState {
    NotStarted,
    Started,
    Lull,
    Finished
}

[System.Serializable]
public class EnemyWave
{
    public EnemyGroup[] groups;
    private float waveStartTime = 0;
    [HideInInspector]
    public WaveState waveState = WaveState.NotStarted;
    public int CurrentGroup { get; private set; } = 0;

    public void StartWave()
    {
        waveState = WaveState.Started;
    }

    /// <summary>
    /// Takes one step per call, so finishing a group and starting the next one happen on separate
    /// calls. With an empty groups array, the first call goes straight to Lull.
    /// </summary>
    public void ContinueWave()
    {
        if (CurrentGroup < groups.Length)
        {
            switch (groups[CurrentGroup].groupState)
            {
                case WaveState.NotStarted:
                    groups[CurrentGroup].StartGroupSpawn();
                    break;
                case WaveState.Started:
                    groups[CurrentGroup].ContinueSpawn();
                    break;
                case WaveState.Finished:
                    CurrentGroup++;
                    break;
                default:
                    break;
            }
        }
        else
        {
            waveState = WaveState.Lull;
        }
    }

    /// <summary>
    /// Valid only while CurrentGroup is below groups.Length; after the last group, the index points
    /// past the end.
    /// </summary>
    public EnemyGroup GetCurrentGroup()
    {
        return groups[CurrentGroup];
    }

    /// <summary>
    /// Only rewinds the index. Each group keeps its Finished state, so ContinueWave would step past
    /// every group again.
    /// </summary>
    public void ResetGroup()
    {
        CurrentGroup = 0;
    }
}

[System.Serializable]
public class EnemyGroup
{
    [Tooltip("The total strength of units that appear in this grouping.")]
    public float totalStrength = 5;
    [Tooltip("The minimum strength a single unit in the group can have.")]
    public float minUnitStrength = 1;
    [Tooltip("The max strength a single unit in the group can have.")]
    public float maxUnitStrength = 2;
    [Tooltip("How long to wait between spawning each unit in the group.")]
    public float betweenSpawns = 1f;
    [Tooltip("How long to wait before spawning the first unit in the group.")]
    public float initialDelay = 2.5f;

    /// <summary>
    /// Budget left to spend. It is set from totalStrength on each StartGroupSpawn and reduced by
    /// each spawned enemy's strength.
    /// </summary>
    private float remainingStrength;
    /// <summary>
    /// Time.time at which ContinueSpawn next acts. It spaces out both the spawns and the
    /// end-of-group checks.
    /// </summary>
    private float nextSpawn;
    /// <summary>
    /// Every object this group spawned, kept so its members can check which are still alive.
    /// Destroyed objects compare equal to null.
    /// </summary>
    private List<GameObject> groupEnemies = new List<GameObject>();
    private List<GameObject> activeEnemies = new List<GameObject>();

    private TimedObjectDestructor destructor;

    [HideInInspector]
    public WaveState groupState;

    /// <summary>
    /// Restarts the budget and delays the first spawn by initialDelay. groupEnemies is not cleared.
    /// </summary>
    public void StartGroupSpawn()
    {
        groupState = WaveState.Started;
        remainingStrength = totalStrength;
        nextSpawn = Time.time + initialDelay;
    }

    public void ContinueSpawn()
    {
        // Nothing happens before nextSpawn, so the half-second back-off after a blocked spawn also
        // delays the next pick.
        if (Time.time >= nextSpawn)
        {
            if (remainingStrength > 0)
            {
                SelectEnemyForSpawning();
            }
            else
            {
                // An active enemy keeps the group open unless it carries an active, enabled
                // TimedObjectDestructor flagged as an inactive enemy.
                bool bEnemiesActive = false;
                foreach (GameObject enemy in groupEnemies)
                {
                    if (enemy != null && enemy.activeSelf)
                    {
                        destructor = enemy.GetComponent<TimedObjectDestructor>();
                        if (destructor == null || !(destructor.isActiveAndEnabled && destructor.flagAsInactiveEnemy))
                        {
                            bEnemiesActive = true;
                            break;
                        }
                    }
                }

                if (bEnemiesActive == false)
                {
                    // Only bother moving to the next group if all enemies are done.
                    groupState = WaveState.Finished;
                }
            }
        }
    }

    /// <summary>
    /// Clamps the allowed strength range to the remaining budget. With min 1, max 2 and 1.5 left,
    /// enemies of strength 1 to 1.5 qualify. With 0.5 left, both limits become 0.5, so only a
    /// strength-0.5 enemy fits. When nothing fits, the budget is zeroed, which ends spawning for
    /// the group.
    /// </summary>
    private void SelectEnemyForSpawning()
    {
        float enemyMinStrength = minUnitStrength > remainingStrength ? remainingStrength : minUnitStrength;
        float enemyMaxStrength = maxUnitStrength > remainingStrength ? remainingStrength : maxUnitStrength;
        WaveEnemy enemy = WaveHandler.GetRandomPick(enemyMinStrength, enemyMaxStrength);
        if (enemy != null)
        {
            // The spawn distance is measured ahead of the player along the path, and the Loop
            // instruction wraps it past the path's end.
            float startDistance = (Random.Range(enemy.spawnDistanceMin, enemy.spawnDistanceMax)) + Player.Follower.DistanceOnPath;
            Vector3 position = Player.PlayerPathCreator.path.GetPointAtDistance(startDistance, EndOfPathInstruction.Loop);
            Vector3 normal = Player.PlayerPathCreator.path.GetNormalAtDistance(startDistance).normalized;
            Vector3 direction = Player.PlayerPathCreator.path.GetDirectionAtDistance(startDistance).normalized;
            // direction, normal and up form the frame for spawnOffset: x lies along the normal, y
            // along up, and z along the path.
            Vector3 up = Vector3.Cross(direction, normal);

            // Random side flip for flippable enemies. If that side is blocked, the mirrored side
            // is tried below, so both sides get a chance.
            if (enemy.flippableOffset && Random.Range(0f, 1f) < 0.5f)
            {
                normal = -normal;
            }

            Vector3 spawnPos = normal * enemy.spawnOffset.x + up * enemy.spawnOffset.y + direction * enemy.spawnOffset.z;

            // Allow next enemy to be selected early in case spawn logic doesn't take long.
            nextSpawn = Time.time + betweenSpawns;

            // Sweeps a sphere forward from the spawn point. Any hit on noSpawnMask within
            // AHEAD_CLEAR_DISTANCE counts as blocked, and trigger colliders are ignored.
            if (Physics.SphereCastNonAlloc(position + spawnPos, WaveHandler.SPAWN_RADIUS, direction, WaveHandler.spawnOverlaps, WaveHandler.AHEAD_CLEAR_DISTANCE, WaveHandler.noSpawnMask, QueryTriggerInteraction.Ignore) > 0)
            {
                if (enemy.flippableOffset)
                {
                    normal = -normal;
                    spawnPos = normal * enemy.spawnOffset.x + up * enemy.spawnOffset.y + direction * enemy.spawnOffset.z;

                    if (Physics.SphereCastNonAlloc(position + spawnPos, WaveHandler.SPAWN_RADIUS, direction, WaveHandler.spawnOverlaps, WaveHandler.AHEAD_CLEAR_DISTANCE, WaveHandler.noSpawnMask, QueryTriggerInteraction.Ignore) > 0)
                    {
                        // Space is too crowded to spawn near the player. Skip for now and retry with a different type.
                        nextSpawn = Time.time + 0.5f;
                        return;
                    }
                }
                else
                {
                    // Space is too crowded to spawn near the player. Skip for now and retry with a different enemy.
                    nextSpawn = Time.time + 0.5f;
                    return;
                }
            }

            //Selection successful. Spawn enemy and deduct from remaining available strenth.
            enemy.priority = false;
            // The priority flag was just cleared on the shared WaveEnemy component, so a priority
            // enemy jumps the queue only until its first spawn. The picked strength never exceeds
            // the budget, so remainingStrength stays at zero or above.
            remainingStrength -= enemy.strength;
            GameObject enemyObject = WaveHandler.SpawnAndPlaceEnemy(enemy, startDistance, spawnPos);
            // A null entry here is skipped by the null checks in ContinueSpawn and
            // CurrentlyActiveEnemies.
            groupEnemies.Add(enemyObject);
        }
        else
        {
            remainingStrength = 0;
        }
    }

    /// <summary>
    /// Refills and returns the same list instance on every call, so a result held from an earlier
    /// call gets overwritten. Unlike ContinueSpawn, it ignores TimedObjectDestructor.
    /// </summary>
    public List<GameObject> CurrentlyActiveEnemies()
    {
        activeEnemies.Clear();

        foreach (GameObject enemy in groupEnemies)
        {
            if (enemy != null && enemy.activeSelf)
            {
                activeEnemies.Add(enemy);
            }
        }

        return activeEnemies;
    }
}
