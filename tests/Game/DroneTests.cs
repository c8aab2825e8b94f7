/*
 * Tests FlyerChainSpawner. Spawning one chain creates its configured number of drones in a line
 * along the path. The drones share one move controller and one target, and they use their twin
 * guns. Each fires half a second after the one before, and the chain's holder goes away once every
 * drone is dead. The drone prefab is built with EnemyScene helpers, and WaveHandler.enemySpawned
 * collects the drones as they appear.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DroneTests : GameTest
{
    [Fact]
    public void ChainSpawnsItsDronesOnOneControllerFiresInTurnAndGoesWhenEmpty()
    {
        var stage = Stage.Build();
        var drone = EnemyScene.Enemy(stage, "Flyer", typeof(FlyerPartManager), typeof(BasicDroneBehavior), typeof(FlyerDroneMovement));
        // The "twin" variant is worth 100 and uses TwinGuns, so the TwinGun part is expected to be
        // active, not the Missile part.
        EnemyScene.Config<FlyerConfiguration>(drone, "twin", 100).weapons = FlyerWeapons.TwinGuns;
        var parts = drone.GetComponent<FlyerPartManager>();
        EnemyScene.Parts(stage, parts.weaponsContainer, "TwinGun", "Missile");
        var model = stage.Obj("Model", drone.transform.Find("Body").gameObject);
        model.AddComponent<Animator>();
        model.AddComponent<AudioSource>();
        // The fire control sits on a model child with an Animator and an AudioSource. With a
        // fireRate of 1, the first drone's basic fire comes after about 1 s.
        var fire = parts.fireControl = Stage.Add<FlyerFireControl>(model);
        fire.fireRate = 1f;
        fire.basicProjectile = stage.Prefab("Bolt", typeof(Rigidbody), typeof(Projectile)).transform;

        var chain = stage.Prefab("Chain").AddComponent<FlyerChainSpawner>();
        chain.dronePrefab = drone.transform;
        // Each of the 3 units is offset by (2, 0, 5) per step. The z part puts the drones 0, 5 and
        // 10 along the path from the first one.
        chain.configurations = new[] { new FlyerChainConfiguration { configurationName = "trio", variantName = "twin", unitCount = 3, unitSpacing = new Vector3(2f, 0f, 5f) } };
        Stage.Add<AvoidFlyerMoveControl>(chain.gameObject).patternName = "avoid";
        var spawned = new List<GameObject>();
        WaveHandler.OnEnemySpawned onSpawned = spawned.Add;
        WaveHandler.enemySpawned += onSpawned;
        try
        {
            stage.Activate();
            Run(0.1f);
            // The "avoid" argument matches the patternName of the AvoidFlyerMoveControl on the
            // chain, which is how that controller is chosen.
            var holder = EnemyScene.Spawn(stage, chain.gameObject, "trio", 60f, new Vector3(5f, 10f, 0f), "avoid");

            Assert.Equal(3, spawned.Count);
            var movers = spawned.Select(d => d.GetComponentInChildren<FlyerDroneMovement>()).ToArray();
            Assert.Equal(new[] { 0, 5, 10 }, spawned.Select(d => Mathf.RoundToInt(d.GetComponent<Follower>().StartDistance - spawned[0].GetComponent<Follower>().StartDistance)));
            Assert.All(movers, m => Assert.Same(movers[0].MoveController, m.MoveController));
            Assert.All(movers, m => Assert.Same(movers[0].target, m.target));
            Assert.All(spawned, d => Assert.True(d.GetComponent<FlyerPartManager>().weaponsContainer.Find("TwinGun").gameObject.activeSelf));

            // Each drone's basic fire comes half a second after the one before it.
            var animators = spawned.Select(d => d.GetComponentInChildren<FlyerFireControl>().GetComponent<Animator>()).ToArray();
            string Firing() => string.Concat(animators.Select(a => a.GetBool("BasicFire") ? "1" : "0"));
            // Traced times: the first drone fires by 1.1 s, the second by 1.6 s and the third by
            // 2.1 s.
            Run(1.1f);
            Assert.Equal("100", Firing());
            Run(0.5f);
            Assert.Equal("110", Firing());
            Run(0.5f);
            Assert.Equal("111", Firing());
            // The fire animation's event launches the bolt.
            spawned[0].GetComponentInChildren<FlyerFireControl>().BasicFire();
            Assert.NotNull(GameObject.Find("Bolt(Clone)"));

            // 100 damage is dealt to each drone, and the holder is expected gone a frame later.
            // Unity's == reports the destroyed holder as null.
            foreach (var d in spawned) d.GetComponentInChildren<BasicDroneBehavior>().TookDamage(100f);
            Run(0.1f);
            Assert.True(holder == null);
        }
        finally
        {
            WaveHandler.enemySpawned -= onSpawned;
        }
    }
}
