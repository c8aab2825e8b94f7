/*
 * Drives three enemy weapons in a built stage. A turret's fire control raises animator triggers
 * once its gun's fire rate allows, and a fired shell flies at the camera rig and damages the
 * player. A ripper launcher places thirty rippers across the road's lanes. A missile pod launches
 * its missiles a second apart; the test then checks their homing, a burst beside the bike, and the
 * rush gain for a close shot-down missile.
 */
using UnityEngine;
using Xunit;

public class EnemyWeaponTests : GameTest
{
    [Fact]
    public void TurretAimsFiresWhenReadyAndItsShellDamagesThePlayer()
    {
        var stage = Stage.Build();
        var shell = stage.Prefab("Shell", typeof(Rigidbody), typeof(SphereCollider), typeof(Projectile));
        shell.GetComponent<Projectile>().damage = 10f;
        var turret = stage.Obj("Turret");
        turret.AddComponent<Animator>();
        turret.AddComponent<AudioSource>();
        Stage.Add<TurretSwivel>(turret);
        var gun = Stage.Add<ProjectileFireable>(stage.Obj("Gun", turret));
        gun.fireableName = "gun";
        gun.animationTrigger = "GunFire";
        gun.fireRate = 1f;
        gun.projectile = shell.transform;
        gun.projectileForce = 50f;
        var control = Stage.Add<TurretFireControl>(turret);
        control.controlledFireables = new Fireable[] { gun };
        stage.Activate();
        turret.transform.position = Player.CameraRig.transform.position + new Vector3(10f, 5f, 40f);
        var animator = turret.GetComponent<Animator>();

        // With fireRate 1 the trigger is expected to be off at 0.9 s and set by 1.1 s.
        Run(0.9f);
        Assert.False(animator.GetBool("GunFire"));
        Run(0.2f);
        Assert.True(animator.GetBool("GunFire"));
        Assert.True(animator.GetBool("AnyFire"));

        // The fire animation's event fires the named fireable.
        control.FireFireable("gun");
        var fired = GameObject.Find("Shell(Clone)").GetComponent<Rigidbody>();
        var toPlayer = (Player.CameraRig.transform.position - fired.position).normalized;
        // A dot product above 0.99 keeps the shell's velocity within about 8 degrees of the line
        // to the camera rig.
        Assert.True(Vector3.Dot(fired.velocity.normalized, toPlayer) > 0.99f);

        float health = Player.Collision.PlayerHP;
        // The fake collision needs a collider on the player's own object to count as a hit on the
        // rider.
        var rider = Player.Collision.gameObject.AddComponent<BoxCollider>();
        // Calls the projectile's collision handler directly with a hand-built Collision, without a
        // physics contact.
        fired.SendMessage("OnCollisionEnter", new Collision { collider = rider, contacts = new[] { new ContactPoint { point = rider.transform.position } } });
        Run(0.1f);
        Assert.Equal(health - 10f, Player.Collision.PlayerHP);
        // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
        // that the shell was destroyed on impact.
        Assert.True(fired == null);
    }

    [Fact]
    public void RipperLauncherPlacesEveryRipperInALaneOfTheRoad()
    {
        var stage = Stage.Build();
        var ripper = stage.Prefab("Ripper", typeof(Follower));
        Stage.Add<Ripper>(stage.Obj("Blade", ripper));
        var launcher = Stage.Add<RipperFireable>(stage.Obj("Launcher"));
        launcher.projectile = ripper.transform;
        launcher.placeInsteadOfLaunch = true;
        stage.Activate();
        launcher.firingFollower = Player.Follower;
        // A fixed seed makes the thirty random placements repeat from run to run.
        Random.InitState(5);

        for (int i = 0; i < 30; i++) launcher.Fire(null, Vector3.zero);

        // Maps local x to a 1-based lane number: with three lanes, x = -LaneWidth gives -1 + 2 =
        // 1, the leftmost lane. The 0.01 margins allow for float error.
        Assert.All(Object.FindObjectsOfType<Ripper>(), r =>
            Assert.InRange(r.transform.localPosition.x / IncrementalRoadMesh.LaneWidth + (IncrementalRoadMesh.Lanes + 1) / 2f, 0.99f, IncrementalRoadMesh.Lanes + 0.01f));
    }

    [Fact]
    public void MissilesHomeOnTheRiderAndOneShotDownCloseGivesRush()
    {
        var stage = Stage.Build();
        var launcher = stage.Obj("Launcher");
        var pod = Stage.Add<MissileFireable>(launcher);
        pod.fireRate = 1f;
        foreach (var name in new[] { "Missile1", "Missile2" })
        {
            var missile = stage.Obj(name, launcher);
            missile.AddComponent<CapsuleCollider>();
            pod.missiles.Add(Stage.Add<Missile>(missile));
        }
        var first = pod.missiles[0];
        var second = pod.missiles[1];
        launcher.AddComponent<FireAtWill>();
        stage.Activate();
        var bike = Player.Bike.transform;
        launcher.transform.position = bike.position + new Vector3(0f, 2f, 20f);

        // The first leaves at once, turns to the bike after 0.75 s and engages its thrust 0.25 s later.
        Run(0.6f);
        // At 0.6 s only the first missile has left the launcher; the second is still parented to
        // it.
        Assert.Null(first.transform.parent);
        Assert.NotNull(second.transform.parent);
        Run(0.4f);
        // At 1.0 s the first missile faces the bike's point at lookOffset to within 5 degrees.
        Assert.True(Vector3.Angle(first.transform.forward, bike.TransformPoint(first.lookOffset) - first.transform.position) < 5f);
        Run(0.1f);
        // At 1.1 s, after the further 0.25 s, the thrust flag is set.
        Assert.True(first.exhaustAnim.GetBool("EngageThrust"));
        // Its flight (Unity's physics moves it; the stand-in keeps velocities only) brings it beside the bike: it bursts.
        float health = Player.Collision.PlayerHP;
        first.transform.position = bike.position + bike.forward * 3f;
        Run(0.05f);
        Assert.True(first == null);
        // The expected drop in health is the missile's explosionDamage, read after the missile is
        // gone.
        Assert.Equal(health - first.explosionDamage, Player.Collision.PlayerHP);

        // The second left a second after the first; shot down 4 m from the bike, it gives rush.
        Assert.True(pod.IsEmpty);
        second.transform.position = bike.position + bike.forward * 4f;
        // The expected energy is taken before the hit so the gain alone is checked.
        float rush = Slomo.SlomoEnergy + second.clutchKillRushGain;
        second.GotHit(new HitData(10f, second.transform.position, Vector3.forward, launcher, null));
        Assert.Equal(rush, Slomo.SlomoEnergy);
        // A hit of 10 is expected to leave the missile with no hit points.
        Assert.True(second.HitPoints <= 0f);
    }
}
