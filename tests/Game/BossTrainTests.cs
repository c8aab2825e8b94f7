/*
 * Drives the freight-car train boss through BossTrainCarManager. One car prefab is listed eight
 * times, and the manager keeps at most three cars on the road. Breaking each car's link shield
 * brings the next car in, and the count of broken cars moves the music through wave and lull
 * sections, the outro and the boss music. The tests trace that progression, the auto-advance of a
 * car whose link breaks during its wait, and the timing and pickup rules for the bike-unlock key.
 * Animation and music events such as lull ends, cargo launches and pickups are called directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTrainTests : GameTest
{
    readonly Stage stage;
    readonly BossTrainCarManager train;

    /// <summary>
    /// A train of eight freight cars, three on the road at once: wave A up to car 2, wave B up to car 4, wave C up to
    /// car 5, boss music from car 6 and the boss from car 7. Each car breaks away when its link is shot.
    /// </summary>
    public BossTrainTests()
    {
        stage = BossScene.Build();
        stage.AddStreetlamps();
        var car = stage.Prefab("FreightCar", typeof(Follower), typeof(BossTrainPartManager), typeof(BossTrainPowerUpSpawner), typeof(BossTrainBehavior));
        var behavior = car.GetComponent<BossTrainBehavior>();
        behavior.follower = car.GetComponent<Follower>();
        behavior.partManager = car.GetComponent<BossTrainPartManager>();
        // The Hitable and the Breakable sit on the same Link object. A hit flows from
        // Hitable.onHit into Breakable.GotHit, and the Breakable's destruction calls BreakLink on
        // the car.
        behavior.linkageShield = Stage.Add<Breakable>(Stage.Add<Hitable>(stage.Obj("Link", car)).gameObject);
        behavior.linkageShield.GetComponent<Hitable>().onHit.AddListener(behavior.linkageShield.GotHit);
        behavior.linkageShield.onDestroyed.AddListener(behavior.BreakLink);
        var cargo = car.GetComponent<BossTrainPowerUpSpawner>();
        cargo.trainFollower = behavior.follower;
        cargo.powerupProjectile = stage.Prefab("LaunchBox", typeof(Rigidbody)).transform;
        cargo.bikeKey = stage.Prefab("Key", typeof(Animator), typeof(PowerUp)).transform;

        train = Stage.Add<BossTrainCarManager>(stage.Obj("Train"));
        // The list repeats the same prefab transform eight times, so the cars differ only by the
        // CarIndex the manager gives each instance.
        train.cars = Enumerable.Repeat(car.transform, 8).ToList();
        train.maxCarsAtOnce = 3;
        (train.lastWaveACar, train.lastWaveBCar, train.lastWaveCCar, train.startBossMusicCar, train.startBossCar) = (2, 4, 5, 6, 7);
        train.bikeType = BikeType.Scarab;
    }

    /// <summary>
    /// Finds a placed car instance by its index among the train's children. First throws if that
    /// car has not been placed yet.
    /// </summary>
    BossTrainBehavior Car(int index) => train.GetComponentsInChildren<BossTrainBehavior>().First(c => c.CarIndex == index);

    [Fact]
    public void BreakingEachCarPlacesTheNextAndTheCarCountDrivesTheLullsTheOutroAndTheBossMusic()
    {
        var started = new List<int>();
        var ended = new List<int>();
        WaveHandler.OnWaveChange onStarted = started.Add, onEnded = ended.Add;
        WaveHandler.waveStarted += onStarted;
        WaveHandler.waveEnded += onEnded;
        int bossStarts = 0, bossDefeats = 0;
        train.onBossStart.AddListener(() => bossStarts++);
        train.onBossDefeat.AddListener(() => bossDefeats++);
        try
        {
            stage.Activate();
            Run(0.5f);
            // Only maxCarsAtOnce cars are placed at the start.
            Assert.Equal(3, train.transform.childCount);

            var log = new List<string>();
            for (int car = 0; car < 7; car++)
            {
                // Each link takes a 25-damage hit from the bike through the Hitable path, the same
                // route a real shot takes, and the test expects that to break it.
                Car(car).linkageShield.GetComponent<Hitable>().PassedHit(new HitData(25f, Vector3.zero, Vector3.forward, Player.Bike, null));
                Run(0.1f);
                // The child count climbs by one per break, from 4 up to the full 8 cars, and then
                // stays at 8. Broken cars therefore remain under the train.
                log.Add($"{train.transform.childCount} {BossScene.Section(stage)} {BossScene.Playing(stage).Path}");
                // The music's lull ends start the next wave.
                if (car == 1) stage.Music.OnTimelineMarker("LullAEnd");
                if (car == 3) stage.Music.OnTimelineMarker("LullBEnd");
            }
            Assert.Equal(new[]
            {
                "4 WaveA event:/Music/Stage", "5 LullA event:/Music/Stage", "6 WaveB event:/Music/Stage", "7 LullB event:/Music/Stage",
                "8 Outro event:/Music/Stage", "8 WaveA event:/Music/Boss", "8 WaveA event:/Music/Boss",
            }, log);
            // Four waves start but only three end, because the boss takes over after wave C
            // instead of a fourth wave ending.
            Assert.Equal(new[] { 1, 2, 3, 4 }, started);
            Assert.Equal(new[] { 1, 2, 3 }, ended);
            Assert.Equal(1, bossStarts);

            Car(7).TrainDefeated();
            Assert.Equal(1, bossDefeats);
        }
        finally
        {
            WaveHandler.waveStarted -= onStarted;
            WaveHandler.waveEnded -= onEnded;
        }
    }

    [Fact]
    public void ACarWhoseLinkBreaksWhileItWaitsToAutoAdvanceStillAdvancesTheTrain()
    {
        stage.Activate();
        Run(0.1f);
        var car = Car(0);
        car.timeTilAutoAdvance = 1f;
        // The car comes alongside the player and starts its wait; the player breaks its link meanwhile.
        car.follower.SetDistanceOnPath(Player.DistanceOnPath + BossTrainBehavior.LEAD_DISTANCE);
        Run(0.1f);
        car.BreakLink();
        // CurrentAdjacentIndex is static and stays at 0 until the wait ends, even though the link
        // already broke.
        Assert.Equal(0, BossTrainCarManager.CurrentAdjacentIndex);
        Run(1f);
        Assert.Equal(1, BossTrainCarManager.CurrentAdjacentIndex);
    }

    [Theory]
    [InlineData(false, 60f, true)]
    [InlineData(true, 60f, false)]
    [InlineData(false, 0.5f, false)]
    public void KeyCarComesInTimeWithGodModeOffAndItsKeyUnlocksTheBike(bool godMode, float timeLimit, bool unlocks)
    {
        // There are three cases: god mode off with a 60 s limit unlocks the bike, god mode on
        // blocks the unlock, and a 0.5 s limit fails. In the last case car 3's turn comes after
        // more than a second.
        DataManager.saveData.godMode = godMode;
        StageAdvancer.GotBikeUnlock = false;
        (train.bikeUnlockCarIndex, train.timeForUnlockCarSpawn) = (3, timeLimit);
        stage.Activate();
        Run(1f);
        Car(0).BreakLink();
        Run(0.1f);
        // The car launches its cargo, and the player's hand takes it.
        Car(3).GetComponent<BossTrainPowerUpSpawner>().LaunchPowerUp();
        Run(0.1f);
        // Every PowerUp present receives a trigger entry from the right hand's collider, which
        // stands in for the hand grabbing the key.
        foreach (var key in Object.FindObjectsOfType<PowerUp>()) key.SendMessage("OnTriggerEnter", stage.RightHand.GetComponent<Collider>());
        train.ConfirmBikeUnlock();
        // The unlock has to show both in the save data and in the static flag the stage advancer
        // reads.
        Assert.Equal(unlocks, DataManager.saveData.unlockedScarab);
        Assert.Equal(unlocks, StageAdvancer.GotBikeUnlock);
    }
}
