/*
 * Checks the handlebar main gun: firing the mode chosen from pickups, how pickups combine into one
 * labelled mode, and how fire rate, Twin and a pause change the shot count.
 */
using UnityEngine;
using Xunit;
using static OVRInput.Controller;

public class MainGunTests : WeaponsScene
{
    /// <summary>
    /// Counts the Projectile objects in the scene.
    /// </summary>
    static int Shells() => Object.FindObjectsOfType<Projectile>().Length;

    [Fact]
    public void HandlebarTriggerFiresTheModeChosenFromThePickups()
    {
        var stage = Build();
        PowerUp.gotMainGunPowerUp(PowerUpType.MSpread);
        Assert.Equal("WAVE CANNON", stage.Player.mainGun.powerupDisplay.labelText.text);

        Press(RTouch, 1f);
        Run(1f);
        Press(RTouch, 0f);

        // The spread mode fires spreadPelletCount pellets per shot, and one second on the trigger
        // gives two shots.
        Assert.Equal(2 * stage.Player.mainGun.spreadPelletCount, Shells());
        Assert.True(stage.Player.mainGun.bikeAnim.GetBool("Recoil"));
    }

    /// <summary>
    /// Pickups are listed oldest first. Burster then MLaser reads BEAM, while MLaser then Burster
    /// reads BURST SHOT, so the later pickup of the pair wins.
    /// </summary>
    [Theory]
    [InlineData("CANNON")]
    [InlineData("BURST SHOT", PowerUpType.MLaser, PowerUpType.Burster)]
    [InlineData("BEAM", PowerUpType.Burster, PowerUpType.MLaser)]
    [InlineData("MACHINE GUN", PowerUpType.MSpread, PowerUpType.MachineGun)]
    [InlineData("CLUSTER BOMB", PowerUpType.MSpread, PowerUpType.Burster)]
    [InlineData("TWIN BLASTER", PowerUpType.MachineGun, PowerUpType.Twin, PowerUpType.MLaser)]
    [InlineData("TWIN ARCBEAM", PowerUpType.MSpread, PowerUpType.MLaser, PowerUpType.Twin, PowerUpType.MLaser)]
    public void PickupsCombineIntoOneModeAndTheNewerOfAnExclusivePairWins(string label, params PowerUpType[] pickups)
    {
        var stage = Build();
        foreach (var pickup in pickups) PowerUp.gotMainGunPowerUp(pickup);

        Assert.Equal(label, stage.Player.mainGun.powerupDisplay.labelText.text);
    }

    /// <summary>
    /// With the trigger held 0.9 s: two shells normally, four with Twin (shots at half the
    /// interval), and none at time scale 0.
    /// </summary>
    [Theory]
    [InlineData(false, 1f, 2)]
    [InlineData(true, 1f, 4)]
    [InlineData(false, 0f, 0)]
    public void ShotsFollowTheFireRateTwinAlternatesAtHalfTheIntervalAndAPauseBlocksFire(bool twin, float timeScale, int shells)
    {
        Build();
        if (twin) PowerUp.gotMainGunPowerUp(PowerUpType.Twin);

        Time.timeScale = timeScale;
        Press(RTouch, 1f);
        Run(0.9f);
        Press(RTouch, 0f);

        Assert.Equal(shells, Shells());
    }
}
