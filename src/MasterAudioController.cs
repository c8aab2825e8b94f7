using FMODUnity;
using UnityEngine;

/// <summary>
/// Global audio control: the scene's music manager, the SFX master level and the backing track that follows the
/// player's throttle.
/// </summary>
public static class MasterAudioController
{
    private const string SFX_BUS = "bus:/SFX";
    private const string THROTTLE_PARAMETER = "Throttle";

    private static FMODMusicManager fmodManager;
    private static float masterAudioLevel;

    public static FMODMusicManager FMODManager
    {
        get
        {
            if (fmodManager == null)
            {
                fmodManager = Object.FindObjectOfType<FMODMusicManager>();
            }
            return fmodManager;
        }
    }

    /// <summary>
    /// SFX master level in dB; -80 mutes.
    /// </summary>
    public static float MasterAudioLevel
    {
        get { return masterAudioLevel; }
        set
        {
            masterAudioLevel = value;
            RuntimeManager.StudioSystem.getBus(SFX_BUS, out FMOD.Studio.Bus bus);
            bus.setVolume(value <= -80f ? 0f : Mathf.Pow(10f, value / 20f));
        }
    }

    public static void ThrottleBasedBackingTrack(float playerSpeedAdjustment)
    {
        RuntimeManager.StudioSystem.setParameterByName(THROTTLE_PARAMETER, playerSpeedAdjustment);
    }
}
