/*
 * Drives the right sidearm through button and trigger input: drawing, firing, holstering to
 * reload, auto-reload on the last shot, hand cannon charge shots, and missile lock-on. Animation
 * events such as FireBullet and FillAmmo are sent by hand, and ammo and lock state are read from
 * the sidearm and its counter text.
 */
using UnityEngine;
using Xunit;
using static OVRInput.Button;
using static OVRInput.Controller;

public class SidearmTests : WeaponsScene
{
    /// <summary>
    /// Pressing button One on the right controller draws the right gun, which must then report
    /// being held.
    /// </summary>
    static Sidearm Draw(Stage stage)
    {
        Hold(RTouch, One);
        Assert.True(stage.RightGun.BeingHeld);
        return stage.RightGun.GetComponent<Sidearm>();
    }

    [Fact]
    public void ReleasingTheButtonDrawsTheTriggerFiresAndHolsteringReloads()
    {
        var stage = Build();
        var sidearm = Draw(stage);
        // A drawn gun is parented to the right hand.
        Assert.Equal(stage.RightHand.transform, stage.RightGun.transform.parent);

        Press(RTouch, 1f);
        Run(1f / 60f);
        // One frame of full trigger, then release, is enough to set the Fire animator bool.
        Press(RTouch, 0f);
        Assert.True(sidearm.SidearmAnim.GetBool("Fire"));
        // The shot is made by sending FireBullet, which takes the ammo from 50 to 49.
        sidearm.SendMessage("FireBullet");
        Run(0.05f);
        Assert.Equal(49, sidearm.CurrentAmmo);
        Assert.Equal("49", sidearm.ammoCounter.text);

        // Pressing One again holsters the gun and starts the reload, which FillAmmo completes back
        // to 50.
        Hold(RTouch, One);
        Assert.False(stage.RightGun.BeingHeld);
        Assert.True(stage.RightGun.Holstered);
        Assert.True(sidearm.SidearmAnim.GetBool("Reloading"));
        sidearm.SendMessage("FillAmmo");
        Assert.Equal(50, sidearm.CurrentAmmo);
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void TheLastShotHolstersTheGunForAReloadOnlyWithAutoReload(bool autoReload, bool holstered)
    {
        var stage = Build();
        DataManager.saveData.autoReload = autoReload;
        var sidearm = Draw(stage);
        // With one round left, the next shot empties the gun.
        sidearm.CurrentAmmo = 1;

        sidearm.SendMessage("FireBullet");
        Run(0.05f);

        Assert.True(sidearm.SidearmAnim.GetBool("IsEmpty"));
        Assert.Equal(holstered, stage.RightGun.Holstered);
        Assert.Equal(holstered, sidearm.SidearmAnim.GetBool("Reloading"));
        // Without auto-reload, the empty gun stays in the hand.
        Assert.Equal(!holstered, stage.RightGun.BeingHeld);
    }

    [Theory]
    [InlineData(0.5f, 5.4f, 5)]
    [InlineData(1.2f, 30f, 4)]
    public void TheHandCannonChargesWhileTheTriggerIsHeldAndAFullChargeCostsTwoRounds(float held, float damage, int ammoLeft)
    {
        var stage = Build(s =>
        {
            var shot = s.Prefab("ChargeShot", typeof(Projectile), typeof(Animator), typeof(ParticleSystem));
            s.RightGun.GetComponent<Sidearm>().shotPrefab = shot.transform;
        });
        // The hand cannon power-up is applied before the draw, so the drawn sidearm uses it.
        PowerUp.gotSidearmPowerUp(PowerUpType.Handcannon);
        var sidearm = Draw(stage);

        Press(RTouch, 1f);
        Run(held);
        Press(RTouch, 0f);
        Run(0.05f);

        var shot = Object.FindObjectOfType<Projectile>();
        // The fired shot is unparented and has a Rigidbody.
        Assert.Null(shot.transform.parent);
        Assert.NotNull(shot.GetComponent<Rigidbody>());
        Assert.Equal(damage, shot.damage, 1);
        Assert.Equal(ammoLeft, sidearm.CurrentAmmo);
    }

    [Theory]
    [InlineData(1.2f, 0.3f, 1)]
    [InlineData(0.5f, 0.3f, 0)]
    [InlineData(1.2f, 2f, 0)]
    public void AMissileFiresOnlyAtATargetLockedAfterASecondOfAimAndTheLockLapses(float aimed, float inMissileMode, int fired)
    {
        MissilePod pod = null;
        LockOnIndicator lockOn = null;
        var stage = Build(s =>
        {
            var explosion = s.Prefab("Explosion", typeof(Rigidbody), typeof(BursterExplosion));
            var missile = s.Prefab("Missile", typeof(Rigidbody), typeof(PlayerMissile));
            s.Obj("Smoke", missile).AddComponent<ParticleSystem>();
            missile.GetComponent<PlayerMissile>().explosionPrefab = explosion.transform;
            var podObject = s.Obj("MissilePod", s.Player.bike);
            podObject.AddComponent<Animator>();
            pod = Stage.Add<MissilePod>(podObject);
            pod.missilePrefab = missile.transform;
            pod.missilesInPod = new[] { s.Obj("M1", podObject), s.Obj("M2", podObject), s.Obj("M3", podObject) };
            var lockObject = s.Obj("LockOn");
            lockObject.AddComponent<Animator>();
            lockOn = lockObject.AddComponent<LockOnIndicator>();
            var sidearm = s.RightGun.GetComponent<Sidearm>();
            sidearm.missilePod = pod;
            sidearm.lockIndicator = lockOn;
        });
        var enemy = stage.Obj("Enemy");
        enemy.transform.position = new Vector3(20f, 0f, 60f);
        var target = enemy.AddComponent<Hitable>();
        target.onHit.AddListener(enemy.AddComponent<EnemyBehavior>().GotHit);
        // The missile pickup fills the pod with 2 missiles, which also shows the second pod model.
        PowerUp.gotAmmoPowerUp(PowerUpType.Missile);
        Assert.Equal(2, pod.MissilesAvailable);
        Assert.True(pod.missilesInPod[1].activeSelf);
        var sidearm = Draw(stage);

        // The gun's aim is a sphere cast, which finds nothing here: the indicator is handed the target the gun would see.
        lockOn.AimedAt = target;
        Run(aimed);
        // Holding button Two keeps the gun in missile mode, where the counter shows missiles
        // instead of rounds.
        OVRInput.Set(Two, RTouch, true);
        Run(inMissileMode);
        Assert.Equal("2", sidearm.ammoCounter.text);
        // Releasing Two leaves missile mode, restoring the 50-round counter and firing at the
        // locked target if there is one.
        OVRInput.Set(Two, RTouch, false);
        Run(0.5f);

        Assert.False(sidearm.InMissileMode);
        Assert.Equal("50", sidearm.ammoCounter.text);
        Assert.Equal(2 - fired, Player.MissileCount);
        var missiles = Object.FindObjectsOfType<PlayerMissile>();
        Assert.Equal(fired, missiles.Length);
        foreach (var missile in missiles)
        {
            // Each fired missile must point within one degree of the enemy.
            Assert.InRange(Vector3.Angle(missile.transform.forward, enemy.transform.position - missile.transform.position), 0f, 1f);
        }
    }
}
