/*
 * Runs the player's health path on one stage: hostile shots, a pickup heal, death, god mode and
 * the insta-gibber. It then checks how difficulty and bike type scale a fixed 10-point hit.
 * Finally it checks that the armour hint plays only once on each freshly built stage.
 */
using UnityEngine;
using Xunit;

public class HealthTests : WeaponsScene
{
    [Fact]
    public void HostileShotsHurtHealingHealsZeroHealthDiesAndInstaGibBeatsGodMode()
    {
        var stage = Build();
        var health = stage.Player.playerCollision;
        var bike = stage.Player.mover.GetComponent<Collider>();
        int deaths = 0;
        health.deathEvents.AddListener(() => deaths++);
        Assert.Equal(100f, health.PlayerHP);

        // A 30-damage shot takes health from 100 to 70 and sets the hit and stagger animator
        // flags.
        Collide(Shot(stage, 30f), bike);
        Run(0.05f);
        Assert.Equal(70f, health.PlayerHP);
        Assert.True(health.damageAnimator.GetBool("GotHit"));
        Assert.True(stage.Player.bikeAnim.GetBool("Stagger"));

        // The pickup takes health from 70 to 85, so a small health pickup heals 15.
        PowerUp.gotHealthPowerUp(PowerUpType.SmallHealth);
        Assert.Equal(85f, health.PlayerHP);

        // The flag is set so the death that follows can be seen clearing it. A 100 hit from 85
        // stops at 0, not −15.
        DataManager.deathlessRun = true;
        Collide(Shot(stage, 100f), bike);
        Run(0.05f);
        Assert.Equal(0f, health.PlayerHP);
        Assert.Equal(1, deaths);
        Assert.False(DataManager.deathlessRun);
        Assert.True(DataManager.saveData.continueHadDied);

        // With god mode on, a 100 hit after a full heal leaves 100 and adds no death. The
        // insta-gibber still kills, bringing deaths to 2.
        DataManager.saveData.godMode = true;
        health.FullHeal();
        Collide(Shot(stage, 100f), bike);
        Run(0.05f);
        Assert.Equal(100f, health.PlayerHP);
        Assert.Equal(1, deaths);

        stage.Obj("Gibber").AddComponent<PlayerInstaGibber>().SendMessage("OnTriggerEnter", bike);
        Assert.Equal(0f, health.PlayerHP);
        Assert.Equal(2, deaths);
    }

    /// <summary>
    /// Each case applies a 10-point hit. A Shima at difficulty 2 takes 20. An idle Spartan at 1
    /// takes 6.5. A Spartan whose main gun is firing takes the full 10.
    /// </summary>
    [Theory]
    [InlineData(BikeType.Shima, 2f, false, 20f)]
    [InlineData(BikeType.Spartan, 1f, false, 6.5f)]
    [InlineData(BikeType.Spartan, 1f, true, 10f)]
    public void DamageFollowsDifficultyAndTheSpartanArmourHoldsOnlyWhileTheMainGunIsIdle(BikeType bike, float difficulty, bool firing, float taken)
    {
        var stage = Build(_ =>
        {
            DataManager.saveData.bikeType = bike;
            DataManager.saveData.difficultyModifier = difficulty;
        });
        if (firing) stage.Player.mainGun.FireMainGun();

        stage.Obj("Hazard").AddComponent<TriggerPlayerDamage>().TriggerDamage(10f);

        Assert.Equal(100f - taken, stage.Player.playerCollision.PlayerHP, 3);
    }

    [Fact]
    public void TheArmourHintPlaysOncePerVisit()
    {
        for (int visit = 0; visit < 2; visit++)
        {
            // Every root object, inactive ones included, is destroyed before each visit, so the
            // second Build makes a new stage. The hint appearing again on that stage shows the
            // once-only rule starts over for each stage.
            foreach (var go in Object.FindObjectsOfType<GameObject>(true)) if (go.transform.parent == null) Object.DestroyImmediate(go);
            var hint = Build().Player.voiceAudioController.armorHint;
            hint.SetActive(false);
            Player.PlayArmorHitAudio();
            Assert.True(hint.activeSelf);
            hint.SetActive(false);
            Player.PlayArmorHitAudio();
            Assert.False(hint.activeSelf);
        }
    }
}
