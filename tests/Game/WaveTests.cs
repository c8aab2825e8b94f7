/*
 * Tests wave spawning. It checks how a group spends its strength budget on enemies, how far ahead
 * of the player they appear, when a wave ends, and where a standalone spawner places its enemies.
 * WaveHandler keeps static state, so tests reset the checkpoint wave first. They also remove their
 * enemySpawned handler in finally blocks so it cannot outlive the test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WaveTests : GameTest
{
    [Fact]
    public void GroupSpendsItsBudgetAheadOfThePlayerAndEndsWhenItsSpawnsAreGone()
    {
        WaveHandler.ResetCheckpointWave();
        var stage = Stage.Build();
        var spawned = new List<GameObject>();
        var ahead = new List<float>();
        WaveHandler.OnEnemySpawned onSpawned = enemy =>
        {
            spawned.Add(enemy);
            // StartDistance minus the player's distance gives how far ahead each enemy starts.
            ahead.Add(enemy.GetComponent<Follower>().StartDistance - Player.DistanceOnPath);
        };
        WaveHandler.enemySpawned += onSpawned;
        try
        {
            stage.Activate();
            Run(6f);
            // The group's strength of 3 buys three drones of strength 1, each 60 to 90 m ahead.
            Assert.Equal(3, spawned.Count);
            Assert.All(ahead, d => Assert.InRange(d, 60f, 90f));
            Run(2f);
            // Two more seconds bring no extra spawns, since the budget is spent.
            Assert.Equal(3, spawned.Count);
            Assert.Equal(WaveState.Started, stage.Waves.waves[0].waveState);

            // 100 damage is enough to destroy each drone.
            foreach (var enemy in spawned) enemy.GetComponentInChildren<BasicDroneBehavior>().TookDamage(100f);
            Run(0.1f);
            Assert.All(spawned, enemy => Assert.True(enemy == null));
            Assert.Equal(WaveState.Lull, stage.Waves.waves[0].waveState);
            // Clearing the group moves the wave to Lull without advancing CurrentWave.
            Assert.Equal(0, WaveHandler.CurrentWave);
        }
        finally
        {
            WaveHandler.enemySpawned -= onSpawned;
        }
    }

    [Fact]
    public void PriorityEnemyComesFirstAndTheRestOfTheBudgetBuysWhatFits()
    {
        WaveHandler.ResetCheckpointWave();
        var stage = Stage.Build();
        // The default enemy outweighs the rare one 100 to 1, but priority still puts the rare one
        // first.
        stage.Waves.GetComponent<WaveEnemy>().waveWeights = new[] { 100 };
        var rare = Stage.Add<WaveEnemy>(stage.Waves.gameObject);
        rare.variant = "basic";
        rare.priority = true;
        rare.strength = 2f;
        rare.waveWeights = new[] { 1 };
        // Equal minimum and maximum fix the rare enemy at 80 m ahead.
        rare.spawnDistanceMin = rare.spawnDistanceMax = 80f;
        rare.prefab = stage.Drone().transform;
        rare.prefab.name = "AerialRare";
        var spawned = new List<string>();
        WaveHandler.OnEnemySpawned onSpawned = enemy => spawned.Add(enemy.name);
        WaveHandler.enemySpawned += onSpawned;
        try
        {
            stage.Activate();
            Run(5f);
            // Strength 3 with units of 1 to 2: the priority enemy (2) first, then only a strength 1 enemy fits.
            Assert.Equal(new[] { "AerialRare(Clone)", "AerialDrone(Clone)" }, spawned);
            // Spawning the priority enemy clears its flag, so it does not lead again.
            Assert.False(rare.priority);
        }
        finally
        {
            WaveHandler.enemySpawned -= onSpawned;
        }
    }

    [Fact]
    public void SpawnerPlacesEachEnemyBetweenItsDistancesAheadOfThePlayer()
    {
        var stage = Stage.Build();
        // With no waves, only the spawner creates enemies.
        stage.Waves.waves = new EnemyWave[0];
        stage.Player.follower.gameObject.tag = "MoveArea";
        var spawner = Stage.Add<EnemySpawner>(stage.Obj("Spawner"));
        spawner.enemy = stage.Waves.GetComponent<WaveEnemy>();
        // startingSpawn of 2 yields exactly two enemies.
        spawner.startingSpawn = 2;
        stage.Activate();
        Run(2.1f);
        // The player has ridden on for up to 0.1 s since the spawn, hence the lower bound under 50.
        float playerDistance = Player.DistanceOnPath;
        var spawned = Object.FindObjectsOfType<BasicPartManager>();
        Assert.Equal(2, spawned.Length);
        Assert.All(spawned, enemy => Assert.InRange(enemy.GetComponent<Follower>().StartDistance - playerDistance, 45f, 75f));
    }
}
