/*
 * Picks which enemy type a train car spawns, by weighted random choice using each WaveEnemy's
 * weight for the train's current wave. Entries flagged as priority are chosen exclusively, as long
 * as their combined weight is above zero. Each entry's flag clears when it is picked. Spawned
 * enemies can be handed to the car manager's shared pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossTrainEnemySpawner : BossEnemySpawner
{
    [Tooltip("How many cars ahead this car must be before spawning starts.")]
    public int maxDistanceForSpawn;
    [Tooltip("How much additional time between spawns per strength above 1.")]
    public float additionalStrengthSpawnDelay;

    private void Awake()
    {
        // Gathers every WaveEnemy component on this object as the candidate list. The first spawn
        // is due one interval after Awake.
        enemyList = GetComponents<WaveEnemy>();
        spawnAnimator = GetComponent<Animator>();
        currentSpawns = new List<GameObject>();

        nextSpawn = Time.time + spawnInterval;
    }

    public void PassOnSpawns()
    {
        // Passes this car's live spawns to the manager's static pool; an empty list is skipped.
        if (currentSpawns.Count > 0)
        {
            BossTrainCarManager.AssignFreeCars(currentSpawns);
        }
    }

    /// <summary>
    /// Roulette selection. Draw a number in [0, total), then add each counted weight until the draw
    /// falls below the running sum. With weights 3, 1, 2 and a draw of 4, the sums are 3, 4 and 6,
    /// so the third entry wins.
    /// </summary>
    protected override WaveEnemy GetRandomPick()
    {
        int totalWeight = GetTotalWaveWeight(out bool priorityOnly);

        // When every counted weight is zero, no enemy is chosen.
        if (totalWeight == 0)
        {
            return null;
        }

        int randPick = UnityEngine.Random.Range(0, totalWeight);
        int currTotal = 0;

        foreach (WaveEnemy enemyWeight in enemyList)
        {
            if ((enemyWeight.priority && priorityOnly) || !priorityOnly)
            {
                currTotal += enemyWeight.waveWeights[BossTrainCarManager.CurrentWave - 1];
            }

            if (randPick < currTotal)
            {
                enemyWeight.priority = false;
                // Stronger enemies push back the next spawn. For example, strength 3 with a delay
                // of 0.5 adds 1 second; strength 1 adds nothing.
                nextSpawn += additionalStrengthSpawnDelay * (enemyWeight.strength - 1f);
                return enemyWeight;
            }
        }

        return null;
    }

    protected override int GetTotalWaveWeight(out bool priorityOnly)
    {
        int totalWeight = 0;
        int priorityWeight = 0;
        priorityOnly = false;

        foreach (WaveEnemy enemyWeight in enemyList)
        {
            totalWeight += enemyWeight.waveWeights[BossTrainCarManager.CurrentWave - 1];
            if (enemyWeight.priority)
            {
                priorityWeight += enemyWeight.waveWeights[BossTrainCarManager.CurrentWave - 1];
            }
        }

        // A priority entry whose weight is zero in this wave does not switch to priority-only
        // mode.
        if (priorityWeight > 0)
        {
            priorityOnly = true;
            return priorityWeight;
        }

        return totalWeight;
    }
}
