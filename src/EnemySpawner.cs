/*
 * Spawns copies of one configured enemy ahead of the player after a delay, and spawns a
 * replacement each time one is destroyed. Start queues startingSpawn delayed spawns. Each spawned
 * enemy's onDestroyed event calls SpawnRandomEnemy again, so every destruction queues one new
 * delayed spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour{
    public WaveEnemy enemy;

    [Tooltip("Minimum placement distance (relative to player)")]
    public float minSpawnDistance =50f;
    [Tooltip("Maximum placement distance (relative to player)")]
    public float maxSpawnDistance = 75f;
    public float spawnDelay = 2f;
    public int startingSpawn;

    PlayerFollower playerFollower;

    // Start is called before the first frame update
    void Start(){
        playerFollower = GameObject.FindGameObjectWithTag("MoveArea").GetComponent<PlayerFollower>();
        for (int i = 0; i < startingSpawn; i++) {
            SpawnRandomEnemy();
        }
    }

    public void SpawnRandomEnemy() {
        // Each call starts its own coroutine, so several pending spawns wait out their delays
        // independently.
        StartCoroutine(SpawnOnDelay());
    }

    IEnumerator SpawnOnDelay() {
        yield return new WaitForSeconds(spawnDelay);
        Transform newEnemy = Instantiate(enemy.prefab);
        Follower newEnemyFollower = newEnemy.GetComponent<Follower>();
        // Placed between minSpawnDistance and maxSpawnDistance ahead of the player's path distance
        // at the moment of spawning.
        newEnemyFollower.StartDistance = playerFollower.DistanceOnPath + Random.Range(minSpawnDistance, maxSpawnDistance);
        EnemyPartManager partManager = newEnemy.GetComponent<EnemyPartManager>();
        if (partManager != null) {
            partManager.ConfigureByName(enemy.variant, true);
        }
        newEnemy.GetComponentInChildren<EnemyBehavior>().onDestroyed.AddListener(SpawnRandomEnemy);

    }
}
