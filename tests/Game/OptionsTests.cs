/*
 * Options builds a stage with MenuOptions and the ranges each setting steps within. The first test
 * applies several edits and checks both the live effects and the saved file. The second checks
 * that hand presets overwrite the pose and that edits switch it to Custom.
 */
using System.IO;
using FMODUnity;
using UnityEngine;
using Xunit;

public class OptionsTests : MenuScene
{
    static MenuOptions Options(out Stage stage)
    {
        stage = Stage.Build();
        var options = Stage.Add<MenuOptions>(stage.Obj("Options"));
        // Height, music and vignette run from 0 to 1, lean from 0 to 2, and SFX volume from −40 to
        // 0.
        options.heightRange = options.musicVolumeRange = options.vignetteOpacityRange = new Vector2(0f, 1f);
        options.leanRange = new Vector2(0f, 2f);
        options.sfxVolumeRange = new Vector2(-40f, 0f);
        options.highestLanguageId = (int)LanguageId.Japanese;
        return options;
    }

    [Fact]
    public void OptionsApplyAtOnceAndAreSaved()
    {
        var options = Options(out var stage);
        var easy = Stage.Add<DifficultyButton>(stage.Obj("EasyButton"));
        stage.Activate();
        Run(0.1f);

        // 3 height steps give 0.3, 5 lean steps give 1.0 and 2 vignette steps give 0.2, so one
        // step is 0.1 of height, 0.2 of lean and 0.1 of vignette.
        options.IncrementHeight(3);
        options.IncrementLeanIntensity(5);
        options.IncrementVignetteOpacity(2);
        options.IncrementSFXVolume(-10);
        options.ToggleEasyMode();
        easy.SetOnIndicator();
        options.ScrollLanguage(true);

        Assert.Equal(0.3f, options.trackingSpace.localPosition.y, 4);
        Assert.Equal(1f, Player.Mover.cameraLateralLeanIntensity, 4);
        Assert.Equal(0.2f, Player.VignetteOpacity, 4);
        RuntimeManager.StudioSystem.getBus("bus:/SFX", out var sfx);
        sfx.getVolume(out float volume);
        // After 10 steps down in SFX, the master level reads −80 and the SFX bus volume reads 0.
        Assert.Equal((-80f, 0f), (MasterAudioController.MasterAudioLevel, volume));
        Assert.True(easy.onIndicator.activeSelf);
        Assert.Equal("JP", options.languageDisplayCode.text);
        // Loaded back from the saved file to show the values were written to disk, not only
        // applied. The saved profile has easy mode on, difficulty 0.5 and Japanese as the
        // language.
        var saved = EncryptedXmlSerializer.Load<SaveData>(Path.Combine(Application.persistentDataPath, "Runner"));
        Assert.Equal(0.3f, saved.heightOffset, 4);
        Assert.Equal((true, 0.5f, (int)LanguageId.Japanese), (saved.easyMode, saved.difficultyModifier, saved.language));
    }

    [Fact]
    public void HandPresetsOverwriteThePoseAndEditsSwitchToCustom()
    {
        var options = Options(out var stage);
        stage.Activate();
        Run(0.1f);
        var save = DataManager.saveData;
        Assert.Equal("Preset B", options.handTypeDisplay.text); // a new profile's -1 wraps to the last preset

        // Stepping from Preset B and then editing the right hand's Y rotation by 75 makes the
        // display read Custom. The save then holds handType 0, left X 180 and right Y 15.
        options.IncrementHandType(-1);
        options.IncrementRHYRotation(75);
        Assert.Equal("Custom", options.handTypeDisplay.text);
        Assert.Equal((0, 180, 15), (save.handType, save.leftHandXRotation, save.rightHandYRotation));

        // Stepping onto Custom from a preset clears the pose.
        options.IncrementHandType(-1);
        options.IncrementHandType(1);
        // Stepping back and forth again resets handType and both rotations to 0.
        Assert.Equal((0, 0, 0), (save.handType, save.leftHandXRotation, save.rightHandYRotation));
    }
}
