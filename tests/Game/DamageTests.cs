/*
 * Tests how hits reach enemies. A shot colliding with a part goes to that part's Hitable and its
 * handler. Armour shell pieces must break before hull hits bring the enemy down, and its points
 * are awarded on death. Only the breaking hit on an enemy Breakable counts as a kill. When a shot
 * touches several things in one frame, the Hitable with the highest priority is hit once. Build,
 * Shot and Collide come from WeaponsScene, and Part attaches a Hitable and a SphereCollider to a
 * named child.
 */
using System.Reflection;
using UnityEditor.Events;
using UnityEngine;
using Xunit;

public class DamageTests : WeaponsScene
{
    /// <summary>A part that takes hits: its collider and Hitable, whose hits go to the given handler.</summary>
    static Collider Part(Stage stage, string name, GameObject parent, UnityEngine.Events.UnityAction<HitData> gotHit, int priority = 1)
    {
        var part = stage.Obj(name, parent);
        var hitable = part.AddComponent<Hitable>();
        hitable.priority = priority;
        // A part counts as a weak point only if it is named exactly "WeakPoint".
        hitable.isWeakpoint = name == "WeakPoint";
        hitable.onHit.AddListener(gotHit);
        return part.AddComponent<SphereCollider>();
    }

    [Fact]
    public void ShotsBreakTheArmourShellFirstThenKillTheEnemyWhosePointsReachTheScore()
    {
        var stage = Build();
        var enemy = stage.Obj("Enemy");
        var parts = enemy.AddComponent<BasicPartManager>();
        var config = enemy.AddComponent<BasicEnemyConfiguration>();
        config.configName = "basic";
        config.pointValue = 100;
        parts.ConfigureByName("basic", true);
        var bodyObject = stage.Obj("Body", enemy, "Enemy");
        var body = Stage.Add<EnemyBehavior>(bodyObject);
        // The persistent listener passes the body's transform to AwardPoints when the body is
        // destroyed, which is how the 100 points reach the score.
        UnityEventTools.AddObjectPersistentListener(body.onDestroyed, parts.AwardPoints, bodyObject.transform);
        var bodyCollider = Part(stage, "Hull", bodyObject, body.GotHit);
        var armour = Stage.Add<Breakable>(stage.Obj("ShellPiece", bodyObject));
        armour.onDestroyed.AddListener(armour.SetInactive);
        var armourCollider = Part(stage, "Shell", armour.gameObject, armour.GotHit);
        body.armorShellPieces = new[] { armour.gameObject };
        Run(1f / 60f);
        // Fires one 10-damage shot into the part and runs one 60 Hz frame so the hit is processed.
        void Hit(Collider part)
        {
            Collide(Shot(stage, 10f, true), part);
            Run(1f / 60f);
        }

        Hit(bodyCollider);
        Assert.Equal(25f, body.HitPoints);
        // Three hits break the shell piece, and its onDestroyed deactivates it. The extra frame
        // lets that settle before the check.
        for (int i = 0; i < 3; i++) Hit(armourCollider);
        Run(1f / 60f);
        Assert.False(armour.gameObject.activeSelf);
        Hit(bodyCollider);
        Hit(bodyCollider);
        // With the shell gone, two hull hits take 25 down to 5, so each hull hit now deals 10.
        Assert.Equal(5f, body.HitPoints);
        Assert.Equal(0, ScoreEvaluator.EnemyScore);
        Hit(bodyCollider);
        Hit(bodyCollider);

        // The last 10-damage hit leaves 0, not -5, and only that death adds the 100 points.
        Assert.Equal(0f, body.HitPoints);
        Assert.Equal(100, ScoreEvaluator.EnemyScore);
    }

    [Fact]
    public void OnlyTheHitThatBreaksAnEnemyBreakableCountsAsAKill()
    {
        var stage = Build();
        var target = Stage.Add<Breakable>(stage.Obj("Target"));
        target.countsAsEnemyKill = true;
        var gun = stage.Obj("Gun").AddComponent<KillTracker>();
        gun.killsForAchievement = 100;
        Run(1f / 60f);

        // Three 20-damage hits come from the gun object. The test expects only one of them, the
        // breaking one, to count.
        for (int i = 0; i < 3; i++) target.GotHit(new HitData(20f, Vector3.zero, Vector3.forward, gun.gameObject, null));

        // killsAchieved is private, so the count is read through reflection.
        Assert.Equal(1, typeof(KillTracker).GetField("killsAchieved", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gun));
    }

    [Theory]
    [InlineData("Road", "Shell", "Shell")]
    [InlineData("Shell", "WeakPoint", "WeakPoint")]
    [InlineData("WeakPoint", "Shell", "WeakPoint")]
    public void AShotHittingTwoThingsInOneFrameHitsTheHitableOfHighestPriorityOnce(string first, string second, string hit)
    {
        var stage = Build();
        string got = null;
        bool weak = false;
        // The road is a bare BoxCollider with no Hitable. The handler records the part's name, or
        // "twice" if it runs again, and notes whether the hit was marked as a weak-point hit.
        // WeakPoint gets priority 2 and Shell gets 1.
        Collider Target(string name) => name == "Road"
            ? stage.Obj("Road").AddComponent<BoxCollider>()
            : Part(stage, name, null, h => { got = got == null ? name : "twice"; weak = h.weakpointHit; }, name == "WeakPoint" ? 2 : 1);
        var shot = Shot(stage, 10f, true);
        Run(1f / 60f);

        // Both collisions happen before any frame runs, so they land in the same frame. The last
        // two cases show that order does not matter: the weak point wins either way.
        Collide(shot, Target(first));
        Collide(shot, Target(second));
        Run(0.1f);

        Assert.Equal(hit, got);
        Assert.Equal(hit == "WeakPoint", weak);
        // The shot is expected to be destroyed, and Unity's == reports destroyed objects as null.
        Assert.True(shot == null);
    }
}
