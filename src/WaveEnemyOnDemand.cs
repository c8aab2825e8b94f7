/*
 * Spawns its WaveEnemy on request, placed the way wave groups place enemies: a random distance
 * ahead of the player on the path, offset in the path's frame, with a side flip for flippable
 * enemies. If every tried placement is blocked, SpawnEnemy returns null. When
 * failureRepeatInterval is not negative, Update then retries at that interval until SpawnEnemy
 * returns an object.
 */
using PathCreation;
using UnityEngine;

[RequireComponent(typeof(WaveEnemy))]
public class WaveEnemyOnDemand : MonoBehaviour
{
    [Tooltip("If spawn it blocked, how often it will retry. Negative will not retry at all.")]
    public float failureRepeatInterval = 0.5f;

    private WaveEnemy enemy;
    /// <summary>
    /// Set by a blocked spawn and cleared only when a retry from Update returns an object.
    /// </summary>
    private bool needsToRetry = false;
    private float nextRetry;
    private GameObject retry;


    void Start()
    {
        enemy = GetComponent<WaveEnemy>();
    }

    void Update()
    {
        if (needsToRetry && Time.time >= nextRetry)
        {
            // The retried enemy is kept only in this field and is not passed anywhere else.
            retry = SpawnEnemy();
            if (retry != null)
            {
                needsToRetry = false;
            }
        }
    }

    /// <summary>
    /// Returns the spawned object, or null when blocked. With failureRepeatInterval at 0, a blocked
    /// spawn is retried on every following frame.
    /// </summary>
    public GameObject SpawnEnemy()
    {
        float startDistance = (Random.Range(enemy.spawnDistanceMin, enemy.spawnDistanceMax)) + Player.Follower.DistanceOnPath;
        Vector3 position = Player.PlayerPathCreator.path.GetPointAtDistance(startDistance, EndOfPathInstruction.Loop);
        Vector3 normal = Player.PlayerPathCreator.path.GetNormalAtDistance(startDistance).normalized;
        Vector3 direction = Player.PlayerPathCreator.path.GetDirectionAtDistance(startDistance).normalized;
        Vector3 up = Vector3.Cross(direction, normal);
        if (enemy.flippableOffset && Random.Range(0f, 1f) < 0.5f)
        {
            normal = -normal;
        }

        Vector3 spawnOffset = normal * enemy.spawnOffset.x + up * enemy.spawnOffset.y + direction * enemy.spawnOffset.z;

        // Blocked on the first side: a flippable enemy tries the mirrored side, and any other
        // enemy gives up at once.
        if (Physics.SphereCastNonAlloc(position + spawnOffset, WaveHandler.SPAWN_RADIUS, direction, WaveHandler.spawnOverlaps, WaveHandler.AHEAD_CLEAR_DISTANCE, WaveHandler.noSpawnMask, QueryTriggerInteraction.Ignore) > 0)
        {
            if (enemy.flippableOffset)
            {
                normal = -normal;
                spawnOffset = normal * enemy.spawnOffset.x + up * enemy.spawnOffset.y + direction * enemy.spawnOffset.z;

                if (Physics.SphereCastNonAlloc(position + spawnOffset, WaveHandler.SPAWN_RADIUS, direction, WaveHandler.spawnOverlaps, WaveHandler.AHEAD_CLEAR_DISTANCE, WaveHandler.noSpawnMask, QueryTriggerInteraction.Ignore) > 0)
                {
                    if (failureRepeatInterval >= 0)
                    {
                        needsToRetry = true;
                        nextRetry = Time.time + failureRepeatInterval;
                    }

                    return null;
                }
            }
            else
            {
                if (failureRepeatInterval >= 0)
                {
                    needsToRetry = true;
                    nextRetry = Time.time + failureRepeatInterval;
                }

                return null;
            }
        }

        return WaveHandler.SpawnAndPlaceEnemy(enemy, startDistance, spawnOffset);
    }
}
