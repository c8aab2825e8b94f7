/*
 * Chooses the FMOD output device once per run. It walks the core system's driver list and prefers
 * a name containing the Rift S string, otherwise the last name containing the Oculus string, and
 * falls back to driver 0, logging every name seen.
 */
using UnityEngine;
using FMOD;
using FMOD.Studio;
using System.Runtime.InteropServices;

public class FMODDriverSetting : MonoBehaviour
{
    /// <summary>
    /// Static, so only the first instance to wake makes the choice; later ones return at once.
    /// </summary>
    private static bool initialized = false;
    const string OCULUS_RIFT_S_AUDIO_STRING = "Rift S";
    const string OCULUS_QUEST_AUDIO_STRING = "Oculus";
    FMOD.Studio.System studioSystem;
    FMOD.System coreSystem;
    string vrModel;
    string audioDeviceHandle;
    string options = "";
    bool foundDriver = false;

    private void Awake()
    {
        if(true == initialized) { return; }
        
        studioSystem = FMODUnity.RuntimeManager.StudioSystem;
        coreSystem = FMODUnity.RuntimeManager.CoreSystem;

        vrModel = UnityEngine.XR.XRSettings.loadedDeviceName;

        int numDrivers;
        coreSystem.getNumDrivers(out numDrivers);
        for (int driverIndex = 0; driverIndex < numDrivers; ++driverIndex)
        {
            string name;
            const int MAX_STRING_LENGTH = 48;
            System.Guid guid;
            int systemRate, channels;
            SPEAKERMODE speakermode;

            // Each name is read up to MAX_STRING_LENGTH characters and added to options for the
            // fallback log.
            coreSystem.getDriverInfo(driverIndex, out name, MAX_STRING_LENGTH, out guid, out systemRate, out speakermode, out channels);
            options += name + ", ";

            if (name.Contains(OCULUS_RIFT_S_AUDIO_STRING))
            {
                coreSystem.setDriver(driverIndex);
                foundDriver = true;

                break;
            }
            else if (name.Contains(OCULUS_QUEST_AUDIO_STRING))
            {

                // No break here, so a later Oculus match replaces this one and a later Rift S
                // match still wins.
                coreSystem.setDriver(driverIndex);
                foundDriver = true;
            }
        }

        if (false == foundDriver)
        {
            if (0 < numDrivers)
            {
                coreSystem.setDriver(0);
                UnityEngine.Debug.Log("Using default audio device. VR Model: " + vrModel + ". Options: " + options);
            }
            else
            {
                UnityEngine.Debug.LogError("Failed to find FMOD audio device. No audio devices.");
            }
        }

        // Set even when no driver exists, so no later instance retries.
        initialized = true;
    }
}
