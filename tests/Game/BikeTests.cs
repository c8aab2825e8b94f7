/*
 * Bike tests set up on the menu scene. A saved unlock shows only that bike's button, and choosing
 * that bike switches the rider's model, health figures and full-throttle recharge speed. Picking
 * up the key and then confirming unlocks the bonus bike in the save, and the next hub's toggles
 * show that it was won. Moving a paint slider changes the display at once, while the spray
 * animation's event is what applies and saves the colour.
 */
using UnityEngine;
using Xunit;

public class BikeTests : MenuScene
{
    [Fact]
    public void ChosenBikeSetsTheRidersStats()
    {
        DataManager.saveData = new SaveData { unlockedCyborg = true };
        var stage = Stage.Build();
        var cyborg = Stage.Add<BikeTypeButtonUnlock>(stage.Obj("CyborgButton"));
        cyborg.type = BikeType.Cyborg;
        var scarab = Stage.Add<BikeTypeButtonUnlock>(stage.Obj("ScarabButton"));
        scarab.type = BikeType.Scarab;
        var options = Stage.Add<MenuOptions>(stage.Obj("Options"));
        stage.Activate();
        // Only the Cyborg is unlocked in the save, so only its button is shown.
        Assert.Equal((true, false), (cyborg.button.activeSelf, scarab.button.activeSelf));

        options.SetBikeSelection((int)BikeType.Cyborg); // the Cyborg button
        Run(0.1f);
        var player = stage.Player;
        Assert.Equal((true, false), (player.cyborgModel.activeSelf, player.shimaModel.activeSelf));
        // For the Cyborg: current health 80, startingHealth 50 and a health meter maximum of 80.
        Assert.Equal((80f, 50f, 80f), (player.playerCollision.playerHealth, player.playerCollision.startingHealth, player.healthMeter.meterMax));
        Assert.Equal(3f, player.GetComponent<Slomo>().fullThrottleRechargeSpeed);
    }

    [Fact]
    public void PickedUpKeyUnlocksTheBonusBikeOnceConfirmed()
    {
        // GotBikeUnlock is static, so it is cleared to stop a bike won in an earlier test from
        // carrying over.
        StageAdvancer.GotBikeUnlock = false;
        var stage = new Stage();
        var handler = Stage.Add<BikeUnlockHandler>(stage.Obj("BikeUnlock"));
        handler.unlockableType = BikeType.Scarab;
        handler.timeForHaulerSpawn = 1000f;
        var key = stage.Obj("Key");
        key.AddComponent<Animator>();
        Stage.Add<PowerUp>(key).type = PowerUpType.Key;
        // The hand needs the Hand tag and a collider because it is passed as the trigger argument
        // to the key.
        var hand = stage.Obj("Hand", tag: "Hand").AddComponent<SphereCollider>();
        stage.Activate();
        Run(0.1f);

        // Confirming before the key is picked up must leave the bike locked.
        handler.ConfirmBikeUnlock();
        Assert.False(DataManager.saveData.unlockedScarab);
        key.SendMessage("OnTriggerEnter", hand);
        handler.ConfirmBikeUnlock(); // bound to the hauler's unlock sequence
        Assert.True(DataManager.saveData.unlockedScarab);

        // The next hub shows that the bike was won.
        var hub = new Stage();
        var toggles = Stage.Add<StagingAreaBonusBikeToggles>(hub.Obj("Toggles"));
        toggles.bikeToGet = BikeType.Scarab;
        toggles.onWhenGotBike = new[] { hub.Obj("Won") };
        toggles.onWhenDidntGetBike = new[] { hub.Obj("Missed") };
        hub.Activate();
        Assert.Equal((true, false), (toggles.onWhenGotBike[0].activeSelf, toggles.onWhenDidntGetBike[0].activeSelf));
    }

    [Fact]
    public void SprayedPaintColoursTheBikeAndIsSaved()
    {
        var stage = new Stage();
        var paint = Stage.Add<BikePropertySelector>(stage.Obj("PaintCrate"));
        paint.primaryPaintFolder = "Paint/Primary";
        paint.secondaryPaintFolder = "Paint/Secondary";
        paint.tertiaryPaintFolder = "Paint/Tertiary";
        // A single slider object fills all nine slider fields.
        paint.primaryHueSlider = paint.primarySatSlider = paint.primaryValSlider = paint.secondaryHueSlider = paint.secondarySatSlider =
            paint.secondaryValSlider = paint.tertiaryHueSlider = paint.tertiarySatSlider = paint.tertiaryValSlider =
            Stage.Add<InteractableSlider>(stage.Obj("Slider"));
        stage.Activate();

        paint.PrimarySatChanged(new Vector2(0f, 1f)); // the saturation slider pushed to the top
        // The display takes the new colour at once, while paint slot 0 keeps its old colour until
        // the spray is applied.
        Assert.NotEqual(paint.primaryDisplay.color, BikePropertySelector.primaryPaints[0].color);
        paint.EngageSprayer();
        Assert.True(paint.sprayerAnimator.GetBool("Spray"));
        paint.ApplySprayColoring(); // the spray animation's event
        var red = BikePropertySelector.primaryPaints[0].color;
        // At full saturation the red channel is 0.6037 with green and blue at 0; the save holds
        // the same red and green.
        Assert.Equal((0.6037f, 0f, 0f), (red.r, red.g, red.b));
        Assert.Equal((0.6037f, 0f), (DataManager.saveData.primaryR, DataManager.saveData.primaryG));
    }
}
