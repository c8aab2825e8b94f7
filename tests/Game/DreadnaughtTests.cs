/*
 * Drives the final boss, wiring its phase controller, animation controller, movement and behaviour
 * as its scene does. Entering phase 1 or 3 starts a new attack set. During a set the boss runs
 * four distinct attack patterns, can be staggered by hits on its stab, and then moves to phase 2
 * and rushes. The rush animation events lift and restore the delay on the speed-pad placer. A
 * second test follows the music markers: the second Loop starts the phase 4 finale, and Finish
 * ends it. Animation and music events are invoked directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DreadnaughtTests : GameTest
{
    readonly Stage stage;
    readonly DreadnaughtBehavior boss;
    readonly FollowerRepeatedPlacement speedPads;

    /// <summary>
    /// The final boss 60 m ahead, as its scene wires it: each new phase 1 or 3 brings a new attack set, and speed
    /// pads and power-ups wait on the road until its rush.
    /// </summary>
    public DreadnaughtTests()
    {
        stage = BossScene.Build();
        speedPads = Placer<FollowerRepeatedPlacement>("SpeedPads");
        var body = BossScene.Boss(stage, typeof(BossPhaseController), typeof(DreadnaughtAnimationController), typeof(DreadnaughtMovement), typeof(DreadnaughtBehavior));
        var behavior = body.GetComponent<DreadnaughtBehavior>();
        behavior.phaseController = body.GetComponent<BossPhaseController>();
        behavior.animControl = body.GetComponent<DreadnaughtAnimationController>();
        behavior.mover = body.GetComponent<DreadnaughtMovement>();
        behavior.speedPadPlacer = speedPads;
        behavior.powerupPlacer = Placer<RoadsideRepeatedPlacement>("Powerups");
        behavior.animControl.behaviorController = behavior;
        behavior.mover.phaseController = behavior.phaseController;
        behavior.mover.animController = behavior.animControl;
        behavior.phaseController.onPhaseOne.AddListener(behavior.NewAttackSet);
        behavior.phaseController.onPhaseThree.AddListener(behavior.NewAttackSet);
        // The test works on an instance of the prefab placed 60 along the path, so the boss field
        // refers to the copy's behaviour.
        var copy = Object.Instantiate(body.transform.parent);
        copy.GetComponent<Follower>().StartDistance = 60f;
        boss = copy.GetComponentInChildren<DreadnaughtBehavior>();
        // The score is cleared so that the stab hits are the only source of EnemyScore.
        ScoreEvaluator.ClearCurrentScore();
    }

    T Placer<T>(string name) where T : RoadsideRepeatedPlacement
    {
        var placer = Stage.Add<T>(stage.Obj(name));
        placer.prefabs = new[] { stage.Prefab(name + "Item") };
        (placer.spacing, placer.maxObjects, placer.spawnAheadDistance, placer.earliestWave) = (50f, 4, 300f, 2);
        return placer;
    }

    [Fact]
    public void BossRunsItsAttackSetIsStaggeredByHitsOnItsStabAndThenRushes()
    {
        var animator = boss.GetComponent<Animator>();
        var patterns = new List<DreadPattern>();
        stage.Activate();
        Run(0.5f);
        // The speed pads stay delayed until the rush sets up.
        Assert.True(speedPads.Delaying);
        // The intro's animation events start the boss music and phase 1.
        boss.KickItOn();
        Assert.Equal("event:/Music/Boss", BossScene.Playing(stage).Path);
        boss.phaseController.EnterPhase(1);

        // 4.1 s after phase 1 starts, the boss is expected to be in its slash.
        Run(4.1f);
        Assert.True(animator.GetBool("Slash"));
        Run(0.5f);
        var toPlayer = Player.Bike.transform.position - boss.mover.pivotPoint.position;
        // The pivot has to face the bike to within 10° during the attack.
        Assert.True(Vector3.Angle(boss.mover.pivotPoint.forward, toPlayer) < 10f);
        for (int attack = 0; attack < 4; attack++)
        {
            patterns.Add(boss.animControl.CurrentPattern);
            if (boss.animControl.CurrentPattern == DreadPattern.Stab)
            {
                // Main-gun hits on the stab count three times: four of 2 damage stagger the boss, and each scores.
                var mainGun = new HitData(2f, Vector3.zero, Vector3.forward, Player.Bike, stage.Prefab("bike_gun_hit").transform);
                for (int hit = 0; hit < 4; hit++)
                {
                    Assert.False(animator.GetBool("Stagger"));
                    boss.StabInterrupt(mainGun);
                }
                Assert.True(animator.GetBool("Stagger"));
                // Four hits score 120 in total, so each stab hit is worth 30.
                Assert.Equal(120, ScoreEvaluator.EnemyScore);
            }
            // The attack's (or the stagger's) animation ends.
            boss.animControl.StopAttack();
            // 3.1 s between attacks is enough for the next pattern of the set to begin.
            Run(3.1f);
        }
        // Sorting by name makes the check order-free: each of the four patterns has to appear
        // exactly once in the set.
        Assert.Equal(new[] { DreadPattern.Barrage, DreadPattern.Carve, DreadPattern.Slash, DreadPattern.Stab }, patterns.OrderBy(p => p.ToString()));
        Assert.Equal(2, boss.phaseController.CurrentPhase);
        Assert.True(animator.GetBool("Rushing"));

        // The rush's animation events: it falls behind, then charges the player.
        boss.animControl.SetPattern(DreadPattern.RushSetup);
        Run(0.1f);
        // RushSetup lifts the speed pads' delay so they can be placed for the rush.
        Assert.False(speedPads.Delaying);
        boss.animControl.SetPattern(DreadPattern.Rush);
        Run(0.1f);
        // The Rush pattern turns into Finisher straight away, and the pads are delayed again.
        Assert.Equal(DreadPattern.Finisher, boss.animControl.CurrentPattern);
        Assert.True(speedPads.Delaying);
        boss.animControl.StopAttack();
        Run(0.1f);
        // Ending the finisher returns the boss to phase 1, whose listener starts a new attack set.
        Assert.Equal(1, boss.phaseController.CurrentPhase);
    }

    [Fact]
    public void SecondMusicLoopStartsTheFinaleAndTheFinishMarkerEndsIt()
    {
        var animator = boss.GetComponent<Animator>();
        stage.Activate();
        Run(0.5f);
        boss.KickItOn();
        boss.phaseController.EnterPhase(1);
        // Finish arrives before any Loop and is expected to do nothing, as the later check of
        // Finished shows.
        stage.Music.OnTimelineMarker("Finish");
        stage.Music.OnTimelineMarker("Loop");
        Assert.Equal(1, boss.phaseController.CurrentPhase);
        stage.Music.OnTimelineMarker("Loop");
        // Only the second Loop moves the boss to phase 4. That brings the Finale pattern and
        // switches the music section to Outro.
        Assert.Equal(4, boss.phaseController.CurrentPhase);
        Assert.Equal(DreadPattern.Finale, boss.animControl.CurrentPattern);
        Assert.Equal(FMODMarker.Outro, BossScene.Section(stage));
        Assert.False(animator.GetBool("Finished"));
        stage.Music.OnTimelineMarker("Finish");
        Assert.True(animator.GetBool("Finished"));
    }
}
