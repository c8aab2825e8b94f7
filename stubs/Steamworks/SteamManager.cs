// Stand-in for Steamworks.NET's SteamManager script. Steam is not running until a test calls the stand-in's hook
// StartSteam(steamId, personaName), which signs that user in and adds the object whose Update runs SteamAPI.RunCallbacks.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static GameObject pump;

    public static bool Initialized => SteamAPI.running;

    public static void StartSteam(ulong steamId, string personaName)
    {
        SteamAPI.SignIn(new CSteamID(steamId), personaName);
        if (pump == null)
        {
            pump = new GameObject("SteamManager", typeof(SteamManager));
            DontDestroyOnLoad(pump);
        }
    }

    /// <summary>Stops Steam and drops the answers not yet handed on; what was stored stays.</summary>
    public static void StopSteam()
    {
        SteamAPI.Shutdown();
        if (pump != null)
            Destroy(pump);
        pump = null;
    }

    void Update()
    {
        SteamAPI.RunCallbacks();
    }
}
