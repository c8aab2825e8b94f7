/*
 * Tests the sword power-up on the right gun. Holding a button draws the blade, and cut damage
 * scales with how fast the blade's sweet spot moves in one frame. The deflect zone destroys
 * hostile shots, fires a countered copy back and turns weak ones into ammo. Contacts are sent with
 * SendMessage rather than through physics, and simulated time advances one 60 Hz frame at a time.
 */
using UnityEngine;
using Xunit;
using static OVRInput.Controller;

public class SwordTests : WeaponsScene
{
    /// <summary>The blade on the right gun, shown when the gun's animator takes the sword out.</summary>
    static PlayerSword Sword(Stage stage)
    {
        var blade = stage.Obj("Blade", stage.RightGun.gameObject);
        blade.AddComponent<BoxCollider>();
        // The blade starts inactive; the test switches it on from the animator's SwordOut flag.
        blade.SetActive(false);
        var sword = Stage.Add<PlayerSword>(blade);
        sword.sidearm = stage.RightGun.GetComponent<Sidearm>();
        sword.arcSlashObject.AddComponent<Animator>();
        return sword;
    }

    [Theory]
    [InlineData(5f, 6.4f)]
    [InlineData(12f, 25f)]
    [InlineData(5f, 6.4f, 0f)]
    [InlineData(5f, 6.4f, 0.5f)]
    public void HoldingTheButtonDrawsASwordThatCutsHarderTheFasterItSwings(float speed, float damage, float? secondMultiplier = null)
    {
        PlayerSword sword = null;
        var stage = Build(s => sword = Sword(s));
        var sidearm = stage.RightGun.GetComponent<Sidearm>();
        // Holding button One on the right controller for 0.6 s selects the sword power-up.
        Hold(RTouch, OVRInput.Button.One, 0.6f);
        Assert.Equal(PowerUpType.Sword, sidearm.CurrentPowerUp);
        Assert.True(stage.RightGun.BeingHeld);
        sword.gameObject.SetActive(sidearm.SidearmAnim.GetBool("SwordOut"));

        var enemy = stage.Obj("Enemy");
        var hitable = enemy.AddComponent<Hitable>();
        var body = enemy.AddComponent<EnemyBehavior>();
        hitable.onHit.AddListener(body.GotHit);
        HitData hit = null;
        hitable.onHit.AddListener(h => hit = h);
        // One frame first, so the sword has a starting position before contact.
        Run(1f / 60f);
        sword.SendMessage("OnTriggerEnter", enemy.AddComponent<SphereCollider>());
        if (secondMultiplier != null)
        {
            // An armour plate the sword can't cut, or a softer target, touched after the enemy.
            var second = stage.Obj("Second").AddComponent<Hitable>();
            second.sidearmDamageMultiplier = secondMultiplier.Value;
            second.onHit.AddListener(second.gameObject.AddComponent<Breakable>().GotHit);
            sword.SendMessage("OnTriggerEnter", second.gameObject.AddComponent<SphereCollider>());
        }
        // The swing cuts with the edge: the smear plane stands along the blade and faces the way the edge moves.
        sword.smearObject.localRotation = Quaternion.LookRotation(Vector3.up, Vector3.forward);
        // Moving speed/60 in one 60 Hz frame gives the sweet spot that speed in m/s; for example,
        // 12 becomes 0.2 m.
        sword.sweetSpot.position += sword.sweetSpot.up * speed / 60f;
        Run(1f / 60f);

        Assert.True(hit.swordHit);
        // hit only records the first enemy's Hitable, so the second target cannot overwrite it.
        Assert.Equal(damage, hit.hitDamage, 1);
        Assert.Equal(25f - damage, body.HitPoints, 1);
    }

    [Theory]
    [InlineData(false, 4f, true, 8)]
    [InlineData(false, 20f, true, 0)]
    [InlineData(true, 4f, false, 0)]
    public void TheDeflectZoneBlocksHostileShotsFiresThemBackAndAbsorbsWeakOnes(bool playerFired, float damage, bool blocked, int energy)
    {
        PlayerSword sword = null;
        var stage = Build(s => sword = Sword(s));
        sword.gameObject.SetActive(true);
        var zone = Stage.Add<ProjectileDestroyArea>(stage.Obj("DeflectZone", sword.gameObject));
        var shot = Shot(stage, damage, playerFired);
        shot.counteredProjectileOverride = stage.Prefab("Countered", typeof(Rigidbody)).transform;
        Run(1f / 60f);
        // The shot flies toward the player along -z at 200.
        shot.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, -200f);
        int ammo = sword.sidearm.CurrentAmmo;

        zone.SendMessage("OnTriggerEnter", shot.GetComponent<Collider>());
        Run(1f / 60f);

        // Unity's overloaded == reports a destroyed object as null.
        Assert.Equal(blocked, shot == null);
        Assert.Equal(ammo + energy, sword.sidearm.CurrentAmmo);
        var countered = GameObject.Find("Countered(Clone)");
        Assert.Equal(blocked, countered != null);
        // The countered copy is fired back along +z at no less than twice the incoming speed.
        if (blocked) Assert.True(countered.GetComponent<Rigidbody>().velocity.z >= 400f);
    }
}
