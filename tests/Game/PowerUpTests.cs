/*
 * Checks the power-up flow end to end. A spawner driven by a music timeline marker creates pickups
 * on the path ahead of the player, and the score decides which pickup types appear. A hand
 * collider touching a pickup then routes its type to the player's health, sidearm or main gun, and
 * to the overlay animator. Scenes come from WithSpawner or the WeaponsScene Build, and pickups are
 * found afterwards by scanning the scene. Each test therefore assumes no stray PowerUp objects are
 * left over from earlier ones.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerUpTests : WeaponsScene
{
    /// <summary>
    /// Builds a stage whose spawner has a single wave group and an at-score list. The spawner is
    /// caught in a local inside the Build callback and copied to the out parameter afterwards,
    /// because C# lambdas cannot assign an out parameter.
    /// </summary>
    static Stage WithSpawner(PowerUpSpawn[] group, PowerUpSpawn[] atScore, out PowerUpSpawner spawner)
    {
        PowerUpSpawner made = null;
        var stage = Build(s =>
        {
            made = Stage.Add<PowerUpSpawner>(s.Obj("PowerUps"));
            made.followerPrefab = s.Prefab("PowerUpFollower", typeof(Follower)).transform;
            made.gun = s.Prefab("GunPowerUp", typeof(Animator), typeof(PowerUp)).transform;
            made.missile = s.Prefab("MissilePowerUp", typeof(Animator), typeof(PowerUp)).transform;
            made.spawnWaves = new[] { new PowerUpSpawnGroup { powerUps = group } };
            made.spawnAtScore = atScore;
        });
        spawner = made;
        return stage;
    }

    /// <summary>
    /// Scans the whole scene, so any active PowerUp counts, not only those made by the spawner.
    /// </summary>
    static PowerUp[] Spawned() => Object.FindObjectsOfType<PowerUp>();

    [Fact]
    public void AWaveMarkerSpawnsAPickupAheadAndAHandTouchingItArmsTheMainGun()
    {
        var stage = WithSpawner(new[] { new PowerUpSpawn { defaultType = PowerUpType.MachineGun } }, new PowerUpSpawn[0], out _);
        stage.Music.OnTimelineMarker("WaveA");
        // Runs a little over a second after the marker before looking for the pickup.
        Run(1.1f);

        var pickup = Assert.Single(Spawned());
        Assert.Equal(PowerUpType.MachineGun, pickup.type);
        // The pickup rides on a Follower parent, so its lead is measured as path distance rather
        // than world distance.
        var ahead = pickup.GetComponentInParent<Follower>().DistanceOnPath - Player.DistanceOnPath;
        Assert.InRange(ahead, 290f, 330f);

        // OnTriggerEnter is sent directly, so no physics contact or overlap is needed.
        pickup.SendMessage("OnTriggerEnter", stage.RightHand.GetComponent<Collider>());

        Assert.True(pickup.GetComponent<Animator>().GetBool("IsPickedUp"));
        Assert.Equal("MACHINE GUN", stage.Player.mainGun.powerupDisplay.labelText.text);
    }

    [Theory]
    [InlineData(0, PowerUpType.MSpread)]
    [InlineData(600, PowerUpType.MLaser)]
    [InlineData(1200, PowerUpType.MLaser, PowerUpType.Missile)]
    public void AScoreUpgradesTheScheduledPickupAndAScoreThresholdAddsOne(int score, params PowerUpType[] spawned)
    {
        var group = new[] { new PowerUpSpawn { defaultType = PowerUpType.MSpread, pointsToUpgrade = 500, upgradeType = PowerUpType.MLaser } };
        var atScore = new[] { new PowerUpSpawn { defaultType = PowerUpType.Missile, pointsToUpgrade = 1000 } };
        var stage = WithSpawner(group, atScore, out _);

        // The score is added before the marker, so it is already counted when the wave spawns.
        ScoreEvaluator.NonComboScore(score);
        stage.Music.OnTimelineMarker("WaveA");
        Run(1.1f);

        // Both sides are sorted, so the order in which pickups spawn does not matter.
        Assert.Equal(spawned.OrderBy(t => t), Spawned().Select(p => p.type).OrderBy(t => t));
    }

    [Fact]
    public void EachKindOfPickupReachesItsListenersOnce()
    {
        var stage = Build(s => s.Obj("Overlay").AddComponent<Animator>().gameObject.AddComponent<PowerUpOverlayEffects>());
        var overlay = Object.FindObjectOfType<PowerUpOverlayEffects>().GetComponent<Animator>();
        var hand = stage.LeftHand.GetComponent<Collider>();
        PowerUp Touch(PowerUpType type)
        {
            // Each call makes a fresh pickup on the stage and touches it with the same left hand.
            var pickup = stage.Obj("PowerUp").AddComponent<Animator>().gameObject.AddComponent<PowerUp>();
            pickup.type = type;
            // One frame passes before the touch so the new pickup's components have started.
            Run(1f / 60f);
            pickup.SendMessage("OnTriggerEnter", hand);
            return pickup;
        }
        // The player takes 30 damage first so the health pickup has something to restore.
        stage.Player.playerCollision.DamagingHit(30f, Vector3.forward);

        var health = Touch(PowerUpType.SmallHealth);
        // A second touch on the same health pickup must not heal again; the 85 asserted next only
        // holds if the pickup counted once.
        health.SendMessage("OnTriggerEnter", hand);
        Assert.Equal(85f, stage.Player.playerCollision.PlayerHP);
        Assert.True(overlay.GetBool("GotHealth"));

        Touch(PowerUpType.SLaser);
        Assert.Equal(PowerUpType.SLaser, Player.SidearmPowerUp);
        Assert.Equal(PowerUpType.SLaser, stage.LeftGun.GetComponent<Sidearm>().CurrentPowerUp);
        Assert.True(overlay.GetBool("GotSidearm"));

        Touch(PowerUpType.Twin);
        // MainGunPowerUps is expected to hold only Twin, so the list must be empty at the start of
        // this test.
        Assert.Equal(new[] { PowerUpType.Twin }, Player.MainGunPowerUps);
        Assert.True(stage.Player.mainGun.twinGun.activeSelf);
        Assert.True(overlay.GetBool("GotGun"));
    }
}
