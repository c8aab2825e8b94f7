using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Plays the stage music event through FMOD. The music moves between its sections (waves, lulls, outro) through
/// the section parameter, and each marker its timeline passes is raised to onMarkerChanged.
/// </summary>
public class FMODMusicManager : MonoBehaviour
{
    public delegate void MarkerChanged(FMODMarker marker);

    public static event MarkerChanged onMarkerChanged;

    [Tooltip("FMOD event of the stage music.")]
    public string musicEvent = "event:/Music/Stage";

    [Tooltip("FMOD event of the boss music.")]
    public string bossMusicEvent = "event:/Music/Boss";

    private const string SECTION_PARAMETER = "Section";
    private const string WHOOSH_PARAMETER = "TransitionWhoosh";

    private EventInstance music;
    private float transitionWhoosh;

    /// <summary>
    /// Set before Start so the music does not start from its beginning, e.g. on a restart at a late checkpoint.
    /// </summary>
    public bool SkipAutoStart { get; set; }

    public float TransitionWhoosh
    {
        get { return transitionWhoosh; }
        set
        {
            transitionWhoosh = value;
            music?.setParameterByName(WHOOSH_PARAMETER, value);
        }
    }

    private void Start()
    {
        if (!SkipAutoStart)
        {
            Play(musicEvent);
        }
    }

    private void OnDestroy()
    {
        music?.stop(STOP_MODE.ALLOW_FADEOUT);
        music?.release();
    }

    /// <summary>
    /// Moves the music to the section that starts at the marker.
    /// </summary>
    public void SetParameter(FMODMarker marker)
    {
        music?.setParameterByName(SECTION_PARAMETER, (float)marker);
    }

    public void StartBossMusic()
    {
        Play(bossMusicEvent);
    }

    public void SetMusicVolume(float volume)
    {
        music?.setVolume(volume);
    }

    public void SetPaused(bool paused)
    {
        music?.setPaused(paused);
    }

    /// <summary>
    /// FMOD's timeline marker callback: a marker named after an FMODMarker is raised to the listeners.
    /// </summary>
    public void OnTimelineMarker(string markerName)
    {
        if (System.Enum.TryParse(markerName, out FMODMarker marker))
        {
            onMarkerChanged?.Invoke(marker);
        }
    }

    private void Play(string eventPath)
    {
        float volume = DataManager.saveData.musicVolumeLevel;
        music?.stop(STOP_MODE.ALLOW_FADEOUT);
        music?.release();
        music = RuntimeManager.CreateInstance(eventPath);
        music.setVolume(volume);
        music.setParameterByName(WHOOSH_PARAMETER, transitionWhoosh);
        music.start();
    }
}
