/*
 * Checks the audio setup. FMODDriverSetting picks an output driver from a list of driver names,
 * and LoadLocalAudio picks a clip from the saved language. Pausing through Slomo mutes the bike
 * engine and stops other playing sounds until EndPause, when both resume. The driver test fills
 * the FMOD core system's driver list by hand and resets FMODDriverSetting's private static
 * initialized flag, because that flag outlives any single test.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
    /// <summary>
    /// Names are split on '|'. picked is the expected driver index, where -1 skips the check, and
    /// log is the only expected log line, where null expects no logs at all. A headset name wins
    /// over the others, a list without one falls back to driver 0, and an empty list logs a
    /// failure.
    /// </summary>
    [Theory]
    [InlineData("Speakers|Headphones (Rift S)|Headphones (Oculus Virtual Audio Device)", 1, null)]
    [InlineData("Speakers|Oculus Virtual Audio Device", 1, null)]
    [InlineData("Speakers|Headphones", 0, "Using default audio device. VR Model: . Options: Speakers, Headphones, ")]
    [InlineData("", -1, "Failed to find FMOD audio device. No audio devices.")]
    public void OutputDriverFollowsTheHeadsetElseTheFirst(string names, int picked, string log)
    {
        var core = FMODUnity.RuntimeManager.CoreSystem;
        core.Drivers.Clear();
        foreach (var name in names.Split('|', System.StringSplitOptions.RemoveEmptyEntries))
            core.Drivers.Add((name, System.Guid.NewGuid(), 48000, FMOD.SPEAKERMODE.STEREO, 2));
        typeof(FMODDriverSetting).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Starts from the last driver, which is index -1 when the list is empty.
        core.setDriver(core.Drivers.Count - 1);

        new GameObject("Audio").AddComponent<FMODDriverSetting>();
        // A second component is added, yet the log check expects exactly one line, so the driver
        // choice must not run or log a second time.
        new GameObject("Audio").AddComponent<FMODDriverSetting>();

        core.getDriver(out int driver);
        if (picked >= 0) Assert.Equal(picked, driver);
        if (log != null) Assert.Equal(new[] { log }, Logs);
        else Assert.Empty(Logs);
    }

    [Theory]
    [InlineData(LanguageId.English, 0)]
    [InlineData(LanguageId.Japanese, 1)]
    public void VoiceClipFollowsTheLanguage(LanguageId language, int clip)
    {
        DataManager.saveData = new SaveData { language = (int)language };
        var go = new GameObject("Voice", typeof(AudioSource));
        // The component is added while the object is inactive, and the clip is checked only after
        // activation.
        go.SetActive(false);
        var local = Stage.Add<LoadLocalAudio>(go);
        go.SetActive(true);
        var clips = new[] { "englishAudioClip", "japaneseAudioClip" };
        // A reference comparison: the source must hold the very clip stored in the private field
        // for that language.
        Assert.Same(typeof(LoadLocalAudio).GetField(clips[clip], BindingFlags.NonPublic | BindingFlags.Instance).GetValue(local), go.GetComponent<AudioSource>().clip);
    }

    [Fact]
    public void PauseMutesTheBikeAndStopsSoundsUntilItEnds()
    {
        var stage = Stage.Build();
        var engine = stage.Player.follower.GetComponent<AudioSource>();
        Stage.Add<SpeedBasedPitch>(stage.Player.follower.gameObject).source = engine;
        var sfx = stage.Obj("Sfx").AddComponent<SlomoAudioAdjustment>();
        var source = sfx.GetComponent<AudioSource>();
        source.clip = new AudioClip();
        stage.Activate();
        source.Play();
        Run(0.1f);

        // The pause lasts a full second before the checks, then EndPause and a short run must
        // bring back both the engine sound and the effect.
        Slomo.BeginPause();
        Run(1f);
        Assert.True(engine.mute);
        Assert.False(source.isPlaying);
        Slomo.EndPause();
        Run(0.1f);
        Assert.False(engine.mute);
        Assert.True(source.isPlaying);
    }
}
