/*
 * Exercises the generic boss pieces: a BossSpawner that spawns its WaveEnemy profile's prefab
 * after a countdown, a BossPhaseController and BossPhaseSwitcher driven by animation-event calls,
 * and a BossEnemySpawner that launches a minion and keeps it coupled until one decouple hands it
 * to the wave system. Each test wires a boss prefab from BossScene.Boss, subscribes to the static
 * WaveHandler.enemySpawned to catch what was spawned, and unsubscribes in finally. The static
 * event outlives the test, so the finally block keeps one test's handler from running in the next.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BossFrameworkTests : GameTest
{
    [Fact]
    public void BossSpawnsAfterItsCountdownRunsEachPhaseOnceAndIsDefeatedWhenDestroyed()
    {
        var stage = Stage.Build();
        stage.Waves.waves = new EnemyWave[0]; // a boss's stage runs no story waves
        // The switcher has to be pointed at the controller on the same body by hand, because
        // BossScene.Boss only adds and fills the scripts and does not link them.
        var body = BossScene.Boss(stage, typeof(EnemyMovement), typeof(BossPhaseController), typeof(BossPhaseSwitcher));
        body.GetComponent<BossPhaseSwitcher>().phaseController = body.GetComponent<BossPhaseController>();
        var profile = Stage.Add<WaveEnemy>(stage.Obj("BossSpawner"));
        // With min and max equal, the spawn distance is pinned at 120 ahead of the player, so the
        // range check below only has to allow for the player moving on after the spawn.
        profile.spawnDistanceMin = profile.spawnDistanceMax = 120f;
        // The profile gets the prefab root, the one holding the Follower, rather than the body, so
        // the whole boss is spawned.
        profile.prefab = body.transform.parent;
        var spawner = Stage.Add<BossSpawner>(profile.gameObject);
        int spawns = 0, defeats = 0;
        spawner.onBossSpawn.AddListener(() => spawns++);
        spawner.onBossDefeat.AddListener(() => defeats++);
        GameObject boss = null;
        WaveHandler.OnEnemySpawned onSpawned = enemy => boss = enemy;
        WaveHandler.enemySpawned += onSpawned;
        try
        {
            stage.Activate();
            Run(0.5f);
            // The countdown starts 0.5 s into the stage and lasts 2 s. At 1.9 s into it nothing
            // has spawned, and by 2.1 s exactly one spawn has happened.
            spawner.StartBossSpawnCountdown(2f);
            Run(1.9f);
            Assert.Null(boss);
            Run(0.2f);
            Assert.Equal(1, spawns);
            Assert.InRange(boss.GetComponent<Follower>().StartDistance - Player.DistanceOnPath, 110f, 120f);

            // The boss's animation events switch its phases; each phase's event fires once.
            var phases = new List<int>();
            var controller = boss.GetComponentInChildren<BossPhaseController>();
            controller.onPhaseOne.AddListener(() => phases.Add(1));
            controller.onPhaseTwo.AddListener(() => phases.Add(2));
            controller.onPhaseThree.AddListener(() => phases.Add(3));
            controller.onPhaseFour.AddListener(() => phases.Add(4));
            var switcher = boss.GetComponentInChildren<BossPhaseSwitcher>();
            // Repeated phase numbers are passed on purpose, and the expected list proves that a
            // repeat fires no second event. AdvancePhase(2), called after phase 4 has been
            // reached, must also add nothing.
            foreach (var phase in new[] { 1, 1, 2, 3, 3, 4 }) switcher.ChangePhase(phase);
            controller.AdvancePhase(2);
            Assert.Equal(new[] { 1, 2, 3, 4 }, phases);

            // Any wave ending starts the boss's landing.
            WaveHandler.waveEnded(1);
            Assert.True(switcher.GetComponent<Animator>().GetBool("Land"));

            Run(0.5f);
            Assert.Equal(0, defeats);
            // Object.Destroy only takes effect at the end of the frame, so no defeat is expected
            // until the following Run.
            Object.Destroy(boss);
            Run(0.5f);
            Assert.Equal(1, defeats);
        }
        finally
        {
            WaveHandler.enemySpawned -= onSpawned;
        }
    }

    [Fact]
    public void CoupledMinionRidesTheBossUntilItIsDecoupledOnce()
    {
        var stage = BossScene.Build();
        var body = BossScene.Boss(stage, typeof(BossEnemySpawner), typeof(WaveEnemy));
        var spawner = body.GetComponent<BossEnemySpawner>();
        // The spawner's follower is the prefab root's Follower, and that is also where the
        // minion's StartDistance is read from on decouple.
        spawner.follower = body.transform.parent.GetComponent<Follower>();
        spawner.spawnSource = CoupledSource.Train;
        spawner.spawnInterval = 1f;
        // The spawner allows one spawn at a time, fires every 1 s and uses the "Launch" trigger.
        // This is why no second launch is expected while the first minion is still coupled.
        spawner.maxConcurrentSpawns = 1;
        spawner.spawnTrigger = "Launch";
        var minion = BossScene.Boss(stage, typeof(EnemyMovement)).transform.parent;
        minion.gameObject.AddComponent<CouplingSetup>();
        var entry = body.GetComponent<WaveEnemy>();
        entry.prefab = minion;
        entry.waveWeights = new[] { 1 };
        // The test works on an instance of the prefab, placed 200 along the path, so every
        // reference is re-read from the copy.
        var boss = Object.Instantiate(body.transform.parent);
        boss.GetComponent<Follower>().StartDistance = 200f;
        spawner = boss.GetComponentInChildren<BossEnemySpawner>();
        var animator = spawner.GetComponent<Animator>();
        var decoupled = new List<CoupledSource>();
        GameObject handedOn = null;
        WaveHandler.OnEnemySpawned onSpawned = enemy => handedOn = enemy;
        WaveHandler.enemySpawned += onSpawned;
        try
        {
            stage.Activate();
            spawner.Spawning = true;
            Run(0.9f);
            // With a 1 s interval, the trigger is still clear at 0.9 s and set by 1.1 s.
            Assert.False(animator.GetBool("Launch"));
            Run(0.2f);
            Assert.True(animator.GetBool("Launch"));

            // The launch animation's event spawns the minion on the boss's spawn point.
            spawner.SpawnAndCoupleEnemy();
            var coupling = Object.FindObjectOfType<CouplingSetup>();
            coupling.onDecouple.AddListener(decoupled.Add);
            Assert.Same(spawner.spawnPoint, coupling.transform.parent);
            Assert.True(coupling.Coupled);
            animator.ResetTrigger("Launch");
            // After the trigger is reset, 1.5 s passes without a relaunch, because
            // maxConcurrentSpawns of 1 is already used by the coupled minion.
            Run(1.5f);
            Assert.False(animator.GetBool("Launch"));

            coupling.TriggerDecouple();
            // The second decouple must be a no-op: only one CoupledSource.Train entry is recorded
            // and the minion is handed on once.
            coupling.TriggerDecouple();
            Assert.Null(coupling.transform.parent);
            Assert.Same(coupling.gameObject, handedOn);
            Assert.Equal(new[] { CoupledSource.Train }, decoupled);
            // The minion is released at the boss's current distance on the path, not at the
            // distance it was spawned from.
            Assert.Equal(spawner.follower.DistanceOnPath, coupling.GetComponent<Follower>().StartDistance);
        }
        finally
        {
            WaveHandler.enemySpawned -= onSpawned;
        }
    }
}
