/*
 * Tests how enemy vehicles behave around the player's rider on a freshly built stage. Each test
 * configures a prefab and its variant, activates the stage, and advances simulated time with Run.
 * It then spawns the enemy at a path distance relative to the rider plus a sideways offset, and
 * asserts on its speed, animator flags, turret lock and the rider's health. Prefab edits must
 * happen before stage.Activate and the spawn so that spawned copies carry them.
 */
using UnityEngine;
using Xunit;

public class RiderTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own stage through this
    /// field.
    /// </summary>
    readonly Stage stage;

    public RiderTests() => stage = Stage.Build();

    /// <summary>
    /// A negative ahead places the enemy behind the rider; side becomes the x offset, so -5 is to
    /// the left.
    /// </summary>
    GameObject Spawn(GameObject prefab, string variant, float ahead, float side) => EnemyScene.Spawn(stage, prefab, variant, ahead, new Vector3(side, 0f, 0f));

    [Fact]
    public void BikeHoldsItsSlotSwervesWhenAimedAtAndRamsTheRider()
    {
        var prefab = EnemyScene.Bike(stage);
        // Set on the prefab so the spawned copy inherits the zero floor.
        prefab.GetComponentInChildren<BasicBikeMovement>(true).minSpeed = 0f;
        EnemyScene.Config<BikeConfiguration>(prefab, "plain", 100).skipSpawnAnimation = true;
        stage.Activate();
        // A short run after activation lets the stage settle before anything is spawned.
        Run(0.1f);
        // Spawned 40 m ahead and 5 m to the left of the rider.
        var bike = Spawn(prefab, "plain", 40f, -5f);
        var mover = bike.GetComponentInChildren<BasicBikeMovement>();
        var anim = bike.GetComponent<BikePartManager>().animationController;
        // Half a second is long enough for the follower to have picked a target speed.
        Run(0.5f);
        // Ahead of the rider it eases off to let the rider come alongside.
        Assert.True(mover.enabled);
        // Both speeds are read in the same frame, so the comparison is not affected by drift
        // between reads.
        Assert.True(bike.GetComponent<Follower>().TargetSpeed < Player.Follower.speed);

        // The aim event from the rider's gun; a quarter second on target starts a swerve to its left, away from the rider.
        mover.BeingAimedAt = true;
        // 0.3 s is longer than the quarter second the swerve needs.
        Run(0.3f);
        Assert.True(anim.BikeAnimator.GetBool("ram_left"));

        // The swerve animation's event sets the ram state, which pushes the bike left.
        anim.SetRammingState((int)RammingState.Left);
        // The velocity is captured before running, so only this step's change is measured.
        var body = mover.GetComponent<Rigidbody>();
        var velocity = body.velocity;
        Run(0.1f);
        // A negative projection of the velocity change on the bike's right axis means it was
        // pushed left.
        Assert.True(Vector3.Dot(body.velocity - velocity, bike.transform.right) < 0f);

        float health = Player.Collision.PlayerHP;
        // The rider needs a collider to be named as the other party in the Collision handed to
        // OnCollisionEnter directly.
        var rider = Player.Collision.gameObject.AddComponent<BoxCollider>();
        mover.SendMessage("OnCollisionEnter", new Collision { collider = rider });
        // A single contact takes exactly ramDamage; after a left ram the bike recoils right and
        // flags the hit animation.
        Assert.Equal(health - mover.ramDamage, Player.Collision.PlayerHP);
        Assert.Equal(RammingState.RightRecoil, anim.rammingState);
        Assert.True(anim.BikeAnimator.GetBool("ram_left_hit"));
    }

    [Fact]
    public void ArmedBikeBehindTheRiderHoldsItsGunFireAndKeepsItsArmedMovement()
    {
        var prefab = EnemyScene.Bike(stage);
        var config = EnemyScene.Config<BikeConfiguration>(prefab, "gunner", 150);
        config.skipSpawnAnimation = true;
        config.weapons = BikeWeapons.TwinGuns;
        var parts = prefab.GetComponent<BikePartManager>();
        // The gun sits under the weapon container's TwinGun child so BikeFireControl can drive its
        // GunFire trigger.
        var gun = Stage.Add<Fireable>(parts.weaponContainer.Find("TwinGun").gameObject);
        gun.animationTrigger = "GunFire";
        gun.fireRate = 0.1f;
        var fire = Stage.Add<BikeFireControl>(parts.animationController.gameObject);
        fire.enemyMover = prefab.GetComponentInChildren<ArmedBikeMovement>(true);
        fire.basicMover = prefab.GetComponentInChildren<BasicBikeMovement>(true);
        fire.controlledFireables = new[] { gun };
        // Sets the threshold for how far ahead the bike must be before strafing and firing.
        fire.aheadnessStrafeThreshold = 0.5f;
        stage.Activate();
        Run(1f);

        // Spawned 20 m behind and 5 m to the right, using the armed movement variant.
        var bike = EnemyScene.Spawn(stage, prefab, "gunner", -20f, new Vector3(5f, 0f, 0f), "armed");
        Run(0.3f);

        // After 0.3 s behind the rider the gun has still not fired.
        Assert.False(bike.GetComponent<BikePartManager>().animationController.BikeAnimator.GetBool("GunFire"));
        Assert.True(bike.GetComponentInChildren<ArmedBikeMovement>().enabled);
    }

    [Fact]
    public void AssassinRidesAsTrafficThenDeploysItsWeaponsNearTheRider()
    {
        var prefab = EnemyScene.Enemy(stage, "Rider", typeof(AssassinPartManager), typeof(AssassinBehavior),
            typeof(AudioSource), typeof(AssassinAnimationController), typeof(AssassinMovement), typeof(AssassinTurretUnlock));
        EnemyScene.Config<AssassinConfiguration>(prefab, "sniper", 200).weapons = AssassinWeapons.BasicFire;
        var weapons = prefab.GetComponent<AssassinPartManager>().weaponContainer.gameObject.AddComponent<Animator>();
        var body = prefab.transform.Find("Body");
        body.GetComponent<AssassinAnimationController>().weaponAnimator = weapons;
        var mover = body.GetComponent<AssassinMovement>();
        // With zero variance the traffic speed is exactly trafficAverageSpeed, which allows the
        // exact equality below.
        mover.trafficSpeedVariance = 0f;
        var unlock = body.GetComponent<AssassinTurretUnlock>();
        unlock.basicTurret = Stage.Add<TurretSwivel>(stage.Obj("Turret", body.gameObject));
        unlock.basicTurret.startsLocked = true;
        // Entering attack mode unlocks the turret that starts locked.
        body.GetComponent<AssassinBehavior>().onEnterAttackMode.AddListener(unlock.UnlockBasicTurret);
        stage.Activate();
        Run(0.1f);

        var assassin = Spawn(prefab, "sniper", 120f, 0f);
        var follower = assassin.GetComponent<Follower>();
        // The animator is fetched again from the spawned clone; the earlier one belongs to the
        // prefab.
        weapons = assassin.GetComponent<AssassinPartManager>().weaponContainer.GetComponent<Animator>();
        var turret = assassin.GetComponentInChildren<TurretSwivel>();
        Run(0.5f);
        Assert.Equal(mover.trafficAverageSpeed, follower.TargetSpeed);
        Assert.True(weapons.GetBool("BasicFireActive"));
        Assert.False(weapons.GetBool("Deployed"));
        Assert.True(turret.Locked);

        // Moving the assassin 45 m ahead of the rider brings it near enough to switch to attack
        // mode.
        follower.SetDistanceOnPath(Player.DistanceOnPath + 45f);
        Run(0.1f);
        Assert.True(weapons.GetBool("Deployed"));
        Assert.False(turret.Locked);
        // The spawned clone's mover is used, so its own distances feed the expected speed.
        mover = assassin.GetComponentInChildren<AssassinMovement>();
        Assert.NotEqual(mover.trafficAverageSpeed, follower.TargetSpeed);
        // Compared to one decimal place, for example forwardDistance 45, leadDistance 15 and
        // nearTargetEasing 10 give a target 3 below the rider's speed.
        Assert.Equal(Player.Follower.speed - (mover.forwardDistance - mover.leadDistance) / mover.nearTargetEasing, follower.TargetSpeed, 1);
    }

    [Fact]
    public void HoverBikeHoldsItsFireUntilItIsAheadOfTheRider()
    {
        var prefab = EnemyScene.Enemy(stage, "Skimmer", typeof(HoverBikePartManager), typeof(EnemyBehavior), typeof(HoverBikeMovement));
        EnemyScene.Config<HoverBikeConfiguration>(prefab, "roller", 100).weapons = HoverBikeWeapons.Roller;
        var body = prefab.transform.Find("Body").gameObject;
        // The body is used as the move mode container by both the part manager and the fire
        // control.
        prefab.GetComponent<HoverBikePartManager>().moveModeContainer = body;
        var model = stage.Obj("Model", body);
        model.AddComponent<Animator>();
        model.AddComponent<AudioSource>();
        var anim = Stage.Add<HoverBikeAnimationController>(model);
        var control = anim.fireControl = Stage.Add<HoverBikeFireControl>(model);
        control.moveModeContainer = body;
        var roller = Stage.Add<Fireable>(stage.Obj("Roller", model));
        roller.animationTrigger = "RollerFire";
        // With a fireRate of 1, the roller's first shot is expected about a second after it gets
        // ahead.
        roller.fireRate = 1f;
        control.controlledFireables = new[] { roller };
        stage.Activate();
        Run(0.1f);

        // Spawned far behind, 300 m back and 4 m to the right, where it must not fire.
        var bike = Spawn(prefab, "roller", -300f, 4f);
        Assert.True(bike.GetComponent<HoverBikePartManager>().rollers.activeSelf);
        var fireAnim = bike.GetComponentInChildren<HoverBikeFireControl>().GetComponent<Animator>();
        Run(2f);
        Assert.False(fireAnim.GetBool("RollerFire"));

        bike.GetComponent<Follower>().SetDistanceOnPath(Player.DistanceOnPath + 30f);
        // The two checks bracket the first shot between 0.9 and 1.1 s after moving the bike 30 m
        // ahead.
        Run(0.9f);
        Assert.False(fireAnim.GetBool("RollerFire"));
        Run(0.2f);
        Assert.True(fireAnim.GetBool("RollerFire"));
    }
}
