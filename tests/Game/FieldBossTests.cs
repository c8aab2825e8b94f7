/*
 * Each test builds a field boss body with BossScene.Boss and wires its scripts to one another on
 * that body. Spawn then copies the body's root onto the road, and the test drives shots, phase
 * calls or movement goals on the copy, checking phase numbers, animator flags and the objects it
 * creates. Part gives the boss breakable pieces whose Hitable routes hits to GotHit. Shoot sends
 * one 25-damage hit from the player's bike through that Hitable, so both the part and the
 * listeners the test hung on it react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The field bosses, built as their prefabs wire them (parts' events bound to the boss's scripts), spawned on the
/// road and shot at.
/// </summary>
public class FieldBossTests : GameTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own freshly built boss
    /// scene.
    /// </summary>
    readonly Stage stage;

    public FieldBossTests() => stage = BossScene.Build();

    /// <summary>
    /// The hit goes through Hitable rather than straight to the part, so the onHit route that Part
    /// sets up is exercised.
    /// </summary>
    static void Shoot(Component part) => part.GetComponent<Hitable>().PassedHit(new HitData(25f, Vector3.zero, Vector3.forward, Player.Bike, null));

    /// <summary>A breakable part that takes the player's shots.</summary>
    Breakable Part(GameObject parent, string name, Type type = null)
    {
        var hitable = Stage.Add<Hitable>(stage.Obj(name, parent));
        // The optional type lets a subclass such as PolyhedroneCore serve as the breakable.
        var part = (Breakable)hitable.gameObject.AddComponent(type ?? typeof(Breakable));
        Stage.Fill(part);
        hitable.onHit.AddListener(part.GotHit);
        return part;
    }

    T Spawn<T>(GameObject body, float distance = 100f) where T : Component
    {
        // Copies the body's parent, which is the root holding the Follower, so the whole boss is
        // instanced. The test's body stays as the template, and Unity remaps references between
        // the copied components to the copy.
        var boss = Object.Instantiate(body.transform.parent);
        // The copy starts this far along the path; the default is 100.
        boss.GetComponent<Follower>().StartDistance = distance;
        stage.Activate();
        // Returns the component on the copy, not on the template body.
        return boss.GetComponentInChildren<T>();
    }

    [Fact]
    public void HammerheadEntersPhaseTwoAfterThreeTurretsAndPhaseThreeAfterEight()
    {
        var body = BossScene.Boss(stage, typeof(BossPhaseController), typeof(HammerheadTurretTracker), typeof(HammerheadAnimationController));
        var tracker = body.GetComponent<HammerheadTurretTracker>();
        tracker.phaseController = body.GetComponent<BossPhaseController>();
        body.GetComponent<HammerheadAnimationController>().phaseController = tracker.phaseController;
        // Eight turrets, each reporting its destruction to the tracker.
        for (int i = 0; i < 8; i++) Part(body, "Turret").onDestroyed.AddListener(tracker.LostATurret);
        var boss = Spawn<BossPhaseController>(body);
        Run(0.1f);
        boss.GetComponent<HammerheadAnimationController>().StartPhase1();

        var phases = new List<int>();
        foreach (var turret in boss.GetComponentsInChildren<Hitable>())
        {
            Shoot(turret);
            phases.Add(boss.CurrentPhase);
        }
        // The third turret lost moves the boss to phase 2 and the eighth to phase 3, with each
        // 25-damage shot expected to destroy a turret.
        Assert.Equal(new[] { 1, 1, 2, 2, 2, 2, 2, 3 }, phases);
    }

    [Fact]
    public void HammerheadWaitsUnderTheRoadUntilItsHarpoonSetStarts()
    {
        var body = BossScene.Boss(stage, typeof(BossPhaseController), typeof(HarpoonDeployer), typeof(HammerheadFireControl), typeof(HammerheadMovement));
        var mover = body.GetComponent<HammerheadMovement>();
        mover.phaseController = body.GetComponent<BossPhaseController>();
        mover.fireControl = body.GetComponent<HammerheadFireControl>();
        mover.fireControl.mover = mover;
        // With no lateral force the boss stays where the test places it, so its goals follow only
        // those positions.
        mover.lateralForce = 0f;
        var deployer = mover.fireControl.harpoonDeployer = body.GetComponent<HarpoonDeployer>();
        deployer.harpoonPrefab = stage.Prefab("Harpoon").transform;
        // The harpoon prefab carries an intact child and a destroyed child.
        stage.Obj("harpoon", deployer.harpoonPrefab.gameObject);
        stage.Obj("harpoon_destroyed", deployer.harpoonPrefab.gameObject);
        mover = Spawn<HammerheadMovement>(body);
        Run(0.1f);
        mover.phaseController.EnterPhase(2);

        // Under the road's centre it launches a harpoon set, then heads for the other side.
        mover.CurrentGoal = HammerheadMoveGoal.Under;
        // Submerged height at x = 0 puts it under the road's centre.
        mover.transform.localPosition = new Vector3(0f, mover.submergedHeight, 0f);
        Run(1f);
        Assert.Equal(HammerheadMoveGoal.Lower, mover.CurrentGoal);
        Assert.Contains(Object.FindObjectsOfType<GameObject>(), o => o.name == "Harpoon(Clone)");

        // Back under the road before the set's interval is over, it waits there.
        mover.CurrentGoal = HammerheadMoveGoal.Under;
        // The harpoon set was launched during the earlier 1 s run, so about 8.5 to 9.5 s have
        // passed here and it still waits. By the next check 9.5 to 10.5 s have passed and it has
        // moved on.
        Run(8.5f);
        Assert.Equal(HammerheadMoveGoal.Under, mover.CurrentGoal);
        Run(1f);
        Assert.Equal(HammerheadMoveGoal.Lower, mover.CurrentGoal);
    }

    [Fact]
    public void HammerheadCarriesRollersAcrossTheRoadAndDropsThemOverIt()
    {
        var body = BossScene.Boss(stage, typeof(BossPhaseController), typeof(RollerFireable), typeof(HammerheadFireControl), typeof(HammerheadMovement));
        var mover = body.GetComponent<HammerheadMovement>();
        mover.phaseController = body.GetComponent<BossPhaseController>();
        var fire = mover.fireControl = body.GetComponent<HammerheadFireControl>();
        (fire.mover, fire.rollerFireable, mover.lateralForce) = (mover, body.GetComponent<RollerFireable>(), 0f);
        fire.rollerPrefab = stage.Prefab("Roller", typeof(Roller)).transform;
        // Two roller positions, so two rollers are expected.
        fire.rollerPositions = new[] { stage.Obj("Left", body).transform, stage.Obj("Right", body).transform };
        mover = Spawn<HammerheadMovement>(body);
        Run(0.1f);
        mover.phaseController.EnterPhase(3);

        // Flying beside the road it takes on its rollers, then crosses over the road.
        mover.CurrentGoal = HammerheadMoveGoal.Upper;
        // x = -sideOfRoadOffset at flying height puts the boss beside the road.
        mover.transform.localPosition = new Vector3(-mover.sideOfRoadOffset, mover.flyingHeight, 0f);
        Run(0.1f);
        var rollers = Object.FindObjectsOfType<Roller>();
        Assert.Equal(2, rollers.Length);
        // Each roller hangs under a position transform, and that transform is a child of the
        // boss's body.
        Assert.All(rollers, r => Assert.Same(mover.transform, r.transform.parent.parent));
        Assert.Equal(HammerheadMoveGoal.Over, mover.CurrentGoal);

        // Over the road's centre it is expected to release the rollers.
        mover.transform.localPosition = new Vector3(0f, mover.flyingHeight, 0f);
        Run(0.1f);
        Assert.All(rollers, r => Assert.Null(r.transform.parent));
        // Once released, each roller carries a Rigidbody.
        Assert.All(rollers, r => Assert.NotNull(r.GetComponent<Rigidbody>()));
        Assert.Equal(HammerheadMoveGoal.Upper, mover.CurrentGoal);
    }

    [Fact]
    public void ManticoreLosesAPhaseToItsFirstLegToFourLegsAndToTwoCores()
    {
        var body = BossScene.Boss(stage, typeof(BossPhaseController), typeof(ManticoreAnimationController));
        var manticore = body.GetComponent<ManticoreAnimationController>();
        manticore.phaseController = body.GetComponent<BossPhaseController>();
        // The Follower sits on the body's parent root; Spawn copies that root.
        manticore.follower = body.transform.parent.GetComponent<Follower>();
        manticore = Spawn<ManticoreAnimationController>(body, 30f);

        // The player comes within reach: the boss's intro starts phase 1 in slow motion.
        Run(0.1f);
        Assert.Equal(SlowMotionState.SlowingBoss, Slomo.State);
        var phases = new List<int> { manticore.phaseController.CurrentPhase };
        for (int leg = 0; leg < 4; leg++)
        {
            manticore.DestroyLeg(leg);
            phases.Add(manticore.phaseController.CurrentPhase);
        }
        for (int core = 0; core < 2; core++)
        {
            manticore.DestroyedCore();
            phases.Add(manticore.phaseController.CurrentPhase);
        }
        // The first leg moves the boss to phase 2, the fourth leg to 3. The first core changes
        // nothing and the second moves it to 4.
        Assert.Equal(new[] { 1, 2, 2, 2, 3, 3, 4 }, phases);
    }

    [Fact]
    public void PolyhedroneLowersItsShieldAfterFourPodsAndEntersPhaseThreeAtHalfCore()
    {
        var body = BossScene.Boss(stage, typeof(BossPhaseController), typeof(PolyhedroneMovement));
        var mover = body.GetComponent<PolyhedroneMovement>();
        mover.phaseController = body.GetComponent<BossPhaseController>();
        var shield = stage.Obj("Shield", body);
        shield.AddComponent<Animator>();
        var pods = Stage.Add<PolyhedroneShield>(shield);
        for (int i = 0; i < 4; i++) Part(shield, "Pod").onDestroyed.AddListener(pods.LostAPod);
        ((PolyhedroneCore)Part(body, "Core", typeof(PolyhedroneCore))).mover = mover;
        mover = Spawn<PolyhedroneMovement>(body);
        var controller = mover.phaseController;
        // These listeners are added on the spawned copy, and the lambdas capture the reassigned
        // mover.
        controller.onPhaseOne.AddListener(() => mover.SetPhase(1));
        controller.onPhaseTwo.AddListener(() => mover.SetPhase(2));
        controller.onPhaseThree.AddListener(() => mover.SetPhase(3));
        mover.GetComponentInChildren<PolyhedroneShield>().shieldLowered.AddListener(() => controller.AdvancePhase(2));
        var core = mover.GetComponentInChildren<PolyhedroneCore>();
        // The test expects only the third 5-damage hit, not the first two, to raise this event.
        core.percentileEvents.AddListener(() => controller.AdvancePhase(3));
        Run(0.1f);

        var phases = new List<int> { controller.CurrentPhase };
        foreach (var pod in mover.GetComponentsInChildren<Breakable>().Where(b => b.name == "Pod"))
        {
            Shoot(pod);
            phases.Add(controller.CurrentPhase);
        }
        for (int i = 0; i < 3; i++)
        {
            core.GetComponent<Hitable>().PassedHit(new HitData(5f, Vector3.zero, Vector3.forward, Player.Bike, null));
            phases.Add(controller.CurrentPhase);
        }
        // The fourth pod lowers the shield, which moves the boss to phase 2; the third core hit
        // moves it to 3.
        Assert.Equal(new[] { 1, 1, 1, 1, 2, 2, 2, 3 }, phases);
    }

    /// <summary>The spider tank's body, its movement and animation scripts wired to each other and its phases.</summary>
    SpiderTankAnimationController SpiderTank()
    {
        var body = BossScene.Boss(stage, typeof(BossPhaseController), typeof(SpiderTankMovement), typeof(SpiderTankAnimationController));
        var tank = body.GetComponent<SpiderTankAnimationController>();
        tank.mover = body.GetComponent<SpiderTankMovement>();
        tank.mover.tankAnimator = tank;
        tank.phaseController = body.GetComponent<BossPhaseController>();
        return tank;
    }

    [Fact]
    public void SpiderTankStumblesOnAShotFootAndLeavesPhaseTwoUnlessAllSixAreBroken()
    {
        var tank = SpiderTank();
        var body = tank.gameObject;
        tank.phase2Duration = 2f;
        for (int i = 0; i < 6; i++) Part(body, "Foot").onDestroyed.AddListener(tank.FootDestroyed);
        tank = Spawn<SpiderTankAnimationController>(body, 30f);
        var controller = tank.phaseController;
        controller.onPhaseTwo.AddListener(tank.EnterPhase2);
        var animator = tank.GetComponent<Animator>();
        var feet = tank.GetComponentsInChildren<Hitable>();
        Run(0.1f);
        // The intro jump lands, then the boss's damage starts phase 2.
        tank.EnterPhase1();
        // Entering phase 2 is expected to lower the core.
        controller.AdvancePhase(2);
        Assert.True(animator.GetBool("CoreLowered"));

        Run(1.5f);
        Shoot(feet[0]);
        Assert.True(animator.GetBool("Stumble"));
        Run(1.5f);
        // After the stumble, phase 2 is still on at 3.0 s, past the 2 s duration, and has returned
        // to phase 1 by 3.6 s.
        Assert.Equal(2, controller.CurrentPhase);
        Run(0.6f);
        Assert.Equal(1, controller.CurrentPhase);

        controller.AdvancePhase(2);
        // The other five feet break, so all six are gone; the boss is then expected to stay in
        // phase 2 past the duration.
        foreach (var foot in feet.Skip(1)) Shoot(foot);
        Run(2.5f);
        Assert.Equal(2, controller.CurrentPhase);
    }

    [Fact]
    public void SpiderTankJumpsWhenThePlayerLingersBesideItNotOnceThePlayerIsPast()
    {
        var tank = SpiderTank();
        tank.introTriggerDistance = -1000f;
        tank = Spawn<SpiderTankAnimationController>(tank.gameObject, 30f);
        var animator = tank.GetComponent<Animator>();
        // The tank stands still and the player rides on past it.
        Run(5.5f);
        // By 5.5 s the player has ridden past the tank's 30 m start, and no jump has been
        // triggered.
        Assert.False(animator.GetBool("Jump"));

        var follower = tank.GetComponentInParent<Follower>();
        // 72 frames at 60 per second is 1.2 s, with the tank's distance matched to the player's on
        // every frame so that the player lingers beside it.
        for (int frame = 0; frame < 72; frame++)
        {
            follower.SetDistanceOnPath(Player.DistanceOnPath);
            Engine.Step(1f / 60f);
        }
        Assert.True(animator.GetBool("Jump"));
    }

    [Fact]
    public void RazorbackKeepsClearOfThePlayerInPhaseTwoAndLeavesItOnceItsMissilesAreShotDown()
    {
        var body = BossScene.Boss(stage, typeof(BossPhaseController), typeof(RazorbackAnimationController), typeof(RazorbackMovement), typeof(RazorbackFireControl));
        var controller = body.GetComponent<BossPhaseController>();
        var animation = body.GetComponent<RazorbackAnimationController>();
        var mover = body.GetComponent<RazorbackMovement>();
        var fire = body.GetComponent<RazorbackFireControl>();
        // The three scripts share one phase controller.
        animation.phaseController = mover.phaseController = fire.phaseController = controller;
        mover.animController = animation;
        mover.fireControl = fire;
        fire.mover = mover;
        var gun = Stage.Add<Fireable>(stage.Obj("Gun", body));
        // One gun fills the left gun, right gun and wave slots. The indices match the array order,
        // with missiles at 0.
        fire.controlledFireables = new[] { Stage.Add<MissileFireable>(stage.Obj("Missiles", body)), Stage.Add<RollerFireable>(stage.Obj("Rollers", body)), gun, gun, gun };
        (fire.rollerFireableIndex, fire.leftGunFireableIndex, fire.rightGunFireableIndex, fire.waveFireableIndex) = (1, 2, 3, 4);
        fire.missilePositions = new[] { stage.Obj("Left", body).transform, stage.Obj("Right", body).transform };
        var missile = stage.Prefab("Missile", typeof(Missile), typeof(Hitable)).GetComponent<Missile>();
        // Routes hits on the missile prefab to GotHit, so Shoot can bring the spawned missiles
        // down.
        missile.GetComponent<Hitable>().onHit.AddListener(missile.GotHit);
        fire.missilePrefab = missile.transform;
        mover = Spawn<RazorbackMovement>(body);
        controller = mover.phaseController;
        Run(0.1f);
        // The spawn animation's end starts phase 1, its strafe passes phase 2, which launches its missiles.
        mover.animController.ExitSpawnAnim();
        controller.EnterPhase(2);
        // Beside the player, it steers away.
        mover.transform.localPosition = new Vector3(Player.RoadCenterDistance + 2f, 0f, 0f);
        Run(0.1f);
        // Its velocity is expected to point along the root's right axis.
        Assert.True(Vector3.Dot(mover.GetComponent<Rigidbody>().velocity, mover.transform.parent.right) > 0f);
        var missiles = Object.FindObjectsOfType<Missile>();
        // One missile for each of the two missile positions.
        Assert.Equal(2, missiles.Length);
        Run(1.5f);
        // While its missiles fly, the boss is still in phase 2 at 1.6 s.
        Assert.Equal(2, controller.CurrentPhase);

        foreach (var m in missiles) Shoot(m);
        Run(1.1f);
        // With both missiles shot down, the boss is back in phase 1 within 1.1 s.
        Assert.Equal(1, controller.CurrentPhase);
    }
}
