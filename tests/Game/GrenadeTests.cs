/*
 * Drives the right hand's grenade dispenser through taking, cooking, throwing and fuse expiry, and
 * checks how a pickup changes the carried count in three scenes. WithDispenser sets the static
 * carried count and loads the named scene inside the callback passed to Build, then returns the
 * right hand's dispenser for the checks.
 */
using UnityEngine;
using Xunit;
using static OVRInput.Controller;

public class GrenadeTests : WeaponsScene
{
    static Stage WithDispenser(int carried, out GrenadeDispenser dispenser, string scene = "Industrial")
    {
        var stage = Build(s =>
        {
            Player.GrenadeCount = carried;
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        });
        dispenser = stage.RightHand.grenadeDispenser;
        return stage;
    }

    [Fact]
    public void TheHandTakesAGrenadeCooksItAndThrowsItAndItExplodesWhenTheFuseRunsOut()
    {
        var stage = WithDispenser(2, out var dispenser);

        // Holding B makes the right hand the dispenser's actor. One frame later the grenade sits
        // under that hand, and the count falls from 2 to 1, with the label showing "1".
        Hold(RTouch, OVRInput.Button.Two);
        Assert.Equal(stage.RightHand, dispenser.Actor);
        Press(RTouch, 0f, 1f);
        Run(1f / 60f);
        var grenade = Object.FindObjectOfType<Grenade>();
        Assert.Equal(stage.RightHand.transform, grenade.transform.parent);
        Assert.Equal(1, Player.GrenadeCount);
        Assert.Equal("1", dispenser.grenadeCountText.text);

        // Holding A for 2.5 s leaves the fuse label at "1". Releasing then unparents the grenade,
        // moves it at the follower's speed along z, and returns the sidearm to the hand.
        Hold(RTouch, OVRInput.Button.One, 2.5f);
        Assert.Equal("1", grenade.fuseTimeText.text);
        Press(RTouch, 0f, 0f);
        Run(0.1f);
        Assert.Null(grenade.transform.parent);
        Assert.Equal(Player.Follower.speed, grenade.GetComponent<Rigidbody>().velocity.z, 0);
        Assert.Equal(stage.RightHand, stage.RightGun.Actor);

        // At 0.8 s after the throw the grenade still exists; 0.2 s later it is gone, and a
        // BursterExplosion with 50 damage is in the scene.
        Run(0.8f);
        Assert.True(grenade != null);
        Run(0.2f);
        Assert.True(grenade == null);
        Assert.Equal(50f, Object.FindObjectOfType<BursterExplosion>().damage);
    }

    /// <summary>
    /// Industrial: 7 plus a large pickup ends at 8. Tutorial: the count reads 99 and shows "∞".
    /// Credits: the count stays 0 even after a pickup.
    /// </summary>
    [Theory]
    [InlineData("Industrial", 7, PowerUpType.GrenadeLarge, 8, "8")]
    [InlineData("Tutorial", 1, PowerUpType.Grenade, 99, "∞")]
    [InlineData("Credits", 5, PowerUpType.Missile, 0, "0")]
    public void PickupsAddUpToEightTheTutorialHasNoEndAndTheCreditsStartEmpty(string scene, int carried, PowerUpType pickup, int count, string label)
    {
        WithDispenser(carried, out var dispenser, scene);

        PowerUp.gotAmmoPowerUp(pickup);

        Assert.Equal(count, dispenser.GrenadeCount);
        Assert.Equal(label, dispenser.grenadeCountText.text);
    }
}
