using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EndlessTests : GameTest
{
    [Fact]
    public void EndlessWavesSpawnFromTheirOwnListAndGrowAfterEachLull()
    {
        // The story mode's table is left empty: endless groups pick from the handler's own list.
        WaveHandler.enemyList = new WaveEnemy[0];
        var stage = Stage.Build();
        var endless = Endless(stage);
        endless.startingGroupsPerWave = 1;
        endless.groupSizeIncreaseDropAfter = 3;
        endless.startingGroupStrength = new Vector2(2f, 2f);
        endless.groupStrengthGrowth = new Vector2(1f, 1f);
        endless.startingStrengthRange = new Vector2(1f, 1f);
        endless.strengthRangeCap = new Vector2(5f, 5f);
        endless.firstEnemySpawnDelay = 0.5f;
        var spawned = new List<GameObject>();
        WaveHandler.OnEnemySpawned onSpawned = spawned.Add;
        WaveHandler.enemySpawned += onSpawned;
        try
        {
            stage.Activate();
            stage.Music.OnTimelineMarker("WaveA");
            Run(2f);
            // Wave 1: one group of strength 2, spawned 1 s apart (strength 1 to the power 1.5).
            Assert.Equal(2, spawned.Count);
            Kill(spawned);
            // The lull lasts until the music's lull ends, through the lull's own marker, and wave A's lull
            // leads to wave B.
            Run(2f);
            stage.Music.OnTimelineMarker("LullA");
            Run(2f);
            Assert.Empty(spawned);

            stage.Music.OnTimelineMarker("LullAEnd");
            Assert.Equal(FMODMarker.WaveB, BossScene.Section(stage));
            Run(5f);
            // Wave 2 has grown to two groups of strength 3.
            Assert.Equal(3, spawned.Count);
            Kill(spawned);
            Run(7f);
            Assert.Equal(3, spawned.Count);
        }
        finally
        {
            WaveHandler.enemySpawned -= onSpawned;
        }
    }

    [Fact]
    public void LaterGroupsOfAWaveGetStrongerEnemiesUpToTheCapSpacedByTheirStrength()
    {
        var stage = Stage.Build();
        var endless = Endless(stage);
        endless.startingGroupsPerWave = 2;
        endless.startingGroupStrength = new Vector2(4f, 4f);
        endless.startingStrengthRange = new Vector2(1f, 1f);
        endless.strengthRangeGrowth = new Vector2(2f, 2f);
        endless.strengthRangeCap = new Vector2(2f, 2f);
        endless.startingSpawnTimeExponent = 1f;
        var big = Stage.Add<WaveEnemy>(endless.gameObject);
        big.variant = "basic";
        big.strength = 2f;
        big.waveWeights = new[] { 1 };
        big.prefab = stage.Drone().transform;
        big.prefab.name = "AerialBig";
        var spawned = new List<GameObject>();
        var times = new List<float>();
        WaveHandler.OnEnemySpawned onSpawned = enemy => { spawned.Add(enemy); times.Add(Time.time); };
        WaveHandler.enemySpawned += onSpawned;
        try
        {
            stage.Activate();
            Run(4f);
            Assert.Equal(4, spawned.Count);
            Assert.All(spawned, enemy => Assert.Equal("AerialDrone(Clone)", enemy.name));
            Kill(spawned);
            times.Clear();
            Run(5f);
            // The second group's range grew from 1 to 2 (capped from 3) and its exponent dropped to 0.8.
            Assert.Equal(2, spawned.Count);
            Assert.All(spawned, enemy => Assert.Equal("AerialBig(Clone)", enemy.name));
            Assert.InRange(times[1] - times[0], 1.7f, 1.78f);
        }
        finally
        {
            WaveHandler.enemySpawned -= onSpawned;
        }
    }

    /// <summary>The stage with an endless wave handler in place of the story one, on the same WaveEnemy list.</summary>
    static EndlessWaveHandler Endless(Stage stage)
    {
        var wavesObject = stage.Waves.gameObject;
        Object.DestroyImmediate(stage.Waves);
        return Stage.Add<EndlessWaveHandler>(wavesObject);
    }

    static void Kill(List<GameObject> enemies)
    {
        foreach (var enemy in enemies) enemy.GetComponentInChildren<BasicDroneBehavior>().TookDamage(100f);
        enemies.Clear();
    }
}
