/*
 * Tests enemy behaviour in a Unity scene: a walker that perches, fires missiles and leaps; a
 * walker firing its cannon; a harasser tank whose firing and speed depend on distance and lost
 * treads; and a carrier whose door spawners open and which moves when aimed at. Each test builds
 * its enemy prefab by hand with EnemyScene and Stage helpers, wires the components to one another,
 * activates the stage and then spawns the enemy some distance ahead on the path. Time advances
 * through Run, and an enemy moves when its Follower's distance is set against
 * Player.DistanceOnPath. The asserts then read active flags, animator booleans and spawned clones.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WalkerTests : GameTest
{
    readonly Stage stage;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own freshly built Stage.
    /// </summary>
    public WalkerTests() => stage = Stage.Build();

    /// <summary>
    /// Binds this test's stage, so callers pass only the prefab, the variant name, the distance
    /// ahead on the path and the position offset.
    /// </summary>
    GameObject Spawn(GameObject prefab, string variant, float ahead, Vector3 offset) => EnemyScene.Spawn(stage, prefab, variant, ahead, offset);

    static TurretMountManager Mount(Stage stage, GameObject parent)
    {
        // Every mount gets two child parts, "stationary" and "sphere". The tests check which one a
        // configured turret weapon leaves active.
        var mount = Stage.Add<TurretMountManager>(stage.Obj("Mount", parent));
        EnemyScene.Parts(stage, mount.transform, "stationary", "sphere");
        return mount;
    }

    /// <summary>A walker prefab with a perch, a cannon and a missile launcher, and one variant with the given weapons.</summary>
    GameObject Walker(string variant, QuadWeapons weapons)
    {
        var prefab = EnemyScene.Enemy(stage, "Walker", typeof(QuadPartManager), typeof(QuadBehavior),
            typeof(BasicQuadMovement), typeof(Animator), typeof(AudioSource), typeof(QuadFireControl));
        // The variant name given here is the one the tests later pass to Spawn to pick this
        // configuration.
        var config = EnemyScene.Config<QuadConfiguration>(prefab, variant, 250);
        config.weapons = weapons;
        // A missile right turret is what the first test expects to show as the mount's
        // "stationary" part.
        config.rightTurret = TurretWeapon.Missile;
        var parts = prefab.GetComponent<QuadPartManager>();
        parts.rightTurretMount = Mount(stage, prefab);
        parts.leftTurretMount = Mount(stage, prefab);
        var sniper = stage.Obj("Sniper", prefab);
        sniper.SetActive(false);
        parts.sniperFire = sniper.AddComponent<SniperFireable>();

        var body = prefab.transform.Find("Body").gameObject;
        var perch = Stage.Add<QuadPerch>(stage.Prefab("Perch"));
        // A despawn time of 1 s is what the first test waits out after the walker leaves the
        // perch: 0.5 s plus 0.6 s.
        perch.despawnTime = 1f;
        EnemyScene.Parts(stage, perch.transform, "Coast", "City");
        // The movement is given the perch prefab, and the first test expects a clone of it,
        // "Perch(Clone)", in the scene once the walker perches.
        body.GetComponent<BasicQuadMovement>().perchObject = perch.transform;
        var model = stage.Obj("Model", body);
        model.AddComponent<Animator>();
        var anim = model.AddComponent<QuadAnimationController>();
        anim.follower = prefab.GetComponent<Follower>();
        anim.quadRigidbody = body.GetComponent<Rigidbody>();
        anim.sniper = parts.sniperFire;
        Stage.Fill(anim);
        var fire = body.GetComponent<QuadFireControl>();
        fire.beamDeployer = parts.beamDeployer;
        fire.beam = Stage.Add<Beam>(stage.Obj("Beam", body));
        fire.beam.gameObject.SetActive(false);
        fire.basicFire = Stage.Add<AimingProjectileFireable>(stage.Obj("Cannon", body));
        var missile = Stage.Add<ProjectileFireable>(parts.missileLauncher);
        missile.fireableName = "missile";
        missile.animationTrigger = "MissileFire";
        missile.fireRate = 1f;
        missile.projectile = stage.Prefab("Rocket", typeof(Rigidbody), typeof(Projectile)).transform;
        // Only the missile launcher is registered, and the first test fires it by its fireableName
        // "missile".
        fire.controlledFireables = new Fireable[] { missile };
        // Activation comes after all the wiring, and the short run lets the components start
        // before the prefab is handed to Spawn.
        stage.Activate();
        Run(0.1f);
        return prefab;
    }

    [Fact]
    public void WalkerPerchesByStageFiresMissilesAndLeapsWhenTheRiderNears()
    {
        // Loading the coast stage is what should make the perch show its "Coast" child rather than
        // "City".
        SceneManager.LoadScene("Stage3Coast");
        // Spawned 120 ahead of the player, which keeps it perched until the test moves it to 40
        // ahead.
        var walker = Spawn(Walker("missile", QuadWeapons.Missile), "missile", 120f, new Vector3(8f, 6f, 0f));
        var walkerAnim = walker.GetComponentInChildren<QuadAnimationController>();
        // The animator starts the walker in its perched sniper state.
        walkerAnim.GetComponent<Animator>().SetBool("SniperMode", true);
        // Just over a second, which is longer than the missile fireRate of 1 set in Walker, so
        // MissileFire should be set by now.
        Run(1.1f);
        var follower = walker.GetComponent<Follower>();
        // A perched walker is expected to hold still on the path.
        Assert.Equal(0f, follower.speed);
        var placedPerch = GameObject.Find("Perch(Clone)");
        Assert.True(placedPerch.transform.Find("Coast").gameObject.activeSelf);
        Assert.False(placedPerch.transform.Find("City").gameObject.activeSelf);
        Assert.True(walker.GetComponent<QuadPartManager>().rightTurretMount.transform.Find("stationary").gameObject.activeSelf);
        var walkerBody = walker.transform.Find("Body");
        Assert.True(walkerBody.GetComponent<Animator>().GetBool("MissileFire"));
        walkerBody.GetComponent<QuadFireControl>().FireFireable("missile");
        // Unity names instantiated copies with "(Clone)", so this finds a rocket made from the
        // projectile prefab.
        Assert.NotNull(GameObject.Find("Rocket(Clone)"));

        // Moving the walker from 120 to 40 ahead of the player should switch it to leaping.
        follower.SetDistanceOnPath(Player.DistanceOnPath + 40f);
        Run(0.1f);
        Assert.Equal(QuadMoveMode.Leaping, walkerAnim.CurrentMoveMode);
        // The leap animation's events: the jump, then leaving the perch.
        walkerAnim.Leap();
        walkerBody.GetComponent<BasicQuadMovement>().LeftPerch();
        // LeftPerch is expected to push the body upward.
        Assert.True(walkerBody.GetComponent<Rigidbody>().velocity.y > 0f);
        Run(0.5f);
        Assert.True(follower.speed > 0f);
        Run(0.6f);
        // Unity's == treats a destroyed object as null. The 0.5 s plus 0.6 s run is past the
        // perch's 1 s despawnTime.
        Assert.True(placedPerch == null);
        SceneManager.LoadScene("");
    }

    [Fact]
    public void RunningWalkerFiresItsCannonWhileTheWeaponsThatOverrideItAreOff()
    {
        // With no weapon flags set, nothing overrides the basic cannon.
        var walker = Spawn(Walker("cannon", 0), "cannon", 30f, Vector3.zero).transform.Find("Body");
        var cannon = walker.GetComponent<QuadFireControl>().basicFire;
        cannon.animationTrigger = "CannonFire";
        cannon.fireRate = 0.5f;
        // A 180-degree fire angle keeps aiming from blocking the shot, and the 0.6 s run is past
        // the 0.5 fire rate.
        cannon.maxFireAngle = 180f;
        Run(0.6f);
        Assert.True(walker.GetComponent<Animator>().GetBool("CannonFire"));
    }

    [Fact]
    public void HarasserHoldsFireUntilWithinRangeAndSlowsWithEachLostTread()
    {
        var prefab = EnemyScene.Enemy(stage, "Tank", typeof(HarasserPartManager), typeof(HarasserBehavior), typeof(HarasserMovement));
        // The Mines weapon is expected to make the mineLayer part active and IsMineLayer true, as
        // checked after spawning.
        EnemyScene.Config<HarasserConfiguration>(prefab, "mines", 150).weapons = HarasserWeapons.Mines;
        var parts = prefab.GetComponent<HarasserPartManager>();
        parts.rightTurretMount = Mount(stage, prefab);
        parts.leftTurretMount = Mount(stage, prefab);
        var body = prefab.transform.Find("Body").gameObject;
        parts.enemyObject = body;
        var turret = stage.Obj("Turret", body);
        turret.AddComponent<Animator>();
        var gun = Stage.Add<Fireable>(stage.Obj("Gun", turret));
        gun.animationTrigger = "GunFire";
        gun.fireRate = 1f;
        // The behaviour reaches the gun through this fire control. The gun's animator sits on the
        // turret, which is where the test reads GunFire.
        var control = body.GetComponent<HarasserBehavior>().harasserFireControl = Stage.Add<TurretFireControl>(turret);
        control.controlledFireables = new[] { gun };
        body.GetComponent<HarasserBehavior>().follower = prefab.GetComponent<Follower>();
        stage.Activate();
        Run(0.1f);

        // Spawned 400 ahead, the tank passes 1.5 s without GunFire, while moving it to 250 ahead
        // sets GunFire.
        var tank = Spawn(prefab, "mines", 400f, Vector3.zero);
        var mover = tank.GetComponentInChildren<HarasserMovement>();
        var fireAnim = tank.GetComponentInChildren<TurretFireControl>().GetComponent<Animator>();
        Assert.True(tank.GetComponent<HarasserPartManager>().mineLayer.activeSelf);
        Assert.True(mover.IsMineLayer);
        Run(1.5f);
        Assert.False(fireAnim.GetBool("GunFire"));
        var follower = tank.GetComponent<Follower>();
        follower.SetDistanceOnPath(Player.DistanceOnPath + 250f);
        Run(0.1f);
        Assert.True(fireAnim.GetBool("GunFire"));

        // Behind the rider it drives at its top speed, which each lost tread lowers.
        follower.SetDistanceOnPath(Player.DistanceOnPath - 20f);
        Run(0.1f);
        Assert.Equal(mover.maxSpeed, follower.TargetSpeed);
        var behavior = tank.GetComponentInChildren<HarasserBehavior>();
        behavior.TreadDestroyed();
        Run(0.1f);
        // One lost tread lowers the top speed by 5 and the second by a further 10, giving maxSpeed
        // - 5 and then maxSpeed - 15.
        Assert.Equal(mover.maxSpeed - 5f, follower.TargetSpeed);
        behavior.TreadDestroyed();
        Run(0.1f);
        Assert.Equal(mover.maxSpeed - 15f, follower.TargetSpeed);
    }

    [Fact]
    public void CarrierOpensItsDoorSpawnersAndRelocatesWhenAimedAt()
    {
        // A fixed seed makes Unity's random draws the same on every run.
        Random.InitState(8);
        var prefab = EnemyScene.Enemy(stage, "Carrier", typeof(MantaPartManager), typeof(EnemyBehavior), typeof(MantaMoveControl));
        var config = EnemyScene.Config<MantaConfiguration>(prefab, "cargo", 500);
        // The spawner values pick the door child. cargoSpawner 1 leaves child 0 ("1") active and
        // leftDoorSpawner 2 leaves child 1 ("2") active, as the asserts below check.
        config.cargoSpawner = 1;
        config.leftDoorSpawner = 2;
        // A missile turret shows the "stationary" part and an eye turret shows the "sphere" part.
        config.underLeftTurret = TurretWeapon.Missile;
        config.sideLeftTurret = TurretWeapon.Eye;
        var parts = prefab.GetComponent<MantaPartManager>();
        parts.underLeftTurretMount = Mount(stage, prefab);
        parts.underRightTurretMount = Mount(stage, prefab);
        parts.sideLeftTurretMount = Mount(stage, prefab);
        parts.sideRightTurretMount = Mount(stage, prefab);
        foreach (var doors in new[] { parts.cargoDoors, parts.leftDoors })
        {
            EnemyScene.Parts(stage, doors, "1", "2");
            foreach (Transform door in doors)
            {
                door.gameObject.AddComponent<Animator>();
                // The test expects each open spawner to set its door animator's "Open" flag within
                // 1.1 s, given the 1 s interval.
                var spawner = Stage.Add<BossEnemySpawner>(door.gameObject);
                spawner.spawnTrigger = "Open";
                spawner.spawnInterval = 1f;
            }
        }
        stage.Activate();
        Run(0.1f);

        var carrier = Spawn(prefab, "cargo", 80f, new Vector3(0f, 30f, 0f));
        // Re-read from the spawned copy, because the earlier parts belonged to the prefab.
        parts = carrier.GetComponent<MantaPartManager>();
        var cargo = parts.cargoDoors.GetChild(0).gameObject;
        var leftDoor = parts.leftDoors.GetChild(1).gameObject;
        Assert.True(cargo.activeSelf && leftDoor.activeSelf);
        Assert.False(parts.cargoDoors.GetChild(1).gameObject.activeSelf || parts.leftDoors.GetChild(0).gameObject.activeSelf);
        Assert.True(parts.underLeftTurretMount.transform.Find("stationary").gameObject.activeSelf);
        Assert.True(parts.sideLeftTurretMount.transform.Find("sphere").gameObject.activeSelf);
        Run(1.1f);
        Assert.True(cargo.GetComponent<Animator>().GetBool("Open") && leftDoor.GetComponent<Animator>().GetBool("Open"));

        var follower = carrier.GetComponent<Follower>();
        var mover = carrier.GetComponentInChildren<MantaMoveControl>();
        // Folds the target speed, the player's speed and the mover's forward term into one number,
        // so a relocation shows up as a change whichever part moved.
        float before = follower.TargetSpeed - Player.Follower.speed + mover.forwardDistance * mover.reactSpeed;
        // Aims at the carrier for 70 frames of 1/60 s, about 1.17 s.
        for (int i = 0; i < 70; i++)
        {
            mover.AimedAtCheck(true);
            Run(1f / 60f);
        }
        float after = follower.TargetSpeed - Player.Follower.speed + mover.forwardDistance * mover.reactSpeed;
        // xUnit's precision argument rounds both values to one decimal place before comparing
        // them.
        Assert.NotEqual(before, after, 1);

        parts.DiableSpawners();
        Assert.False(cargo.GetComponent<BossEnemySpawner>().Spawning || leftDoor.GetComponent<BossEnemySpawner>().Spawning);
    }
}
