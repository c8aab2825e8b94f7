/*
 * Keeps a local list of unlocked achievements in step with Steam user stats and sends changes back
 * to Steam. OnEnable registers the Steam callbacks. Update requests the current stats until a
 * request is accepted, and stores pending changes at most once a minute. OnUserStatsReceived loads
 * the two progress counters and rebuilds the unlocked list. Unlock and IncrementAchievement only
 * change values and raise a shared dirty flag, so the actual store happens later in Update. Unlock
 * does nothing until stats have arrived for this game.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Steamworks;

[DisallowMultipleComponent]
public class AchievementManager : MonoBehaviour
{
	private CGameID gameId;
    /// <summary>
    /// Holds the return value of RequestCurrentStats, so a rejected request is sent again next
    /// frame; OnEnable clears it to force a new request.
    /// </summary>
    private static bool _statsRequested = false;
    /// <summary>
    /// True only after a successful stats callback for this game; Unlock is blocked until then.
    /// </summary>
    private static bool _statsReceived = false;

    /// <summary>
    /// Dirty flag raised by Unlock and IncrementAchievement, and cleared only when StoreStats
    /// returns true.
    /// </summary>
    private static bool _storeStats = false;
    /// <summary>
    /// MinValue lets the first pending store go out immediately.
    /// </summary>
    private static DateTime _lastStore = DateTime.MinValue;

	private Callback<UserStatsReceived_t> userStatsReceived;
	private Callback<UserStatsStored_t> userStatsStored;
	private Callback<UserAchievementStored_t> achievementsStored;
    
    /// <summary>
    /// Holds the achievements Steam reported as unlocked plus those unlocked this session;
    /// IsUnlocked only checks this list, never Steam.
    /// </summary>
    public static List<string> unlockedAchievements = new List<string>();
    /// <summary>
    /// Every achievement that must be unlocked before the meta achievement ALL_ACHIEVE_NAME; the
    /// meta name itself is deliberately absent.
    /// </summary>
    readonly static string[] AllAchieving = {
        "customized", "tutorial", "razorback", "strider", "polyhedrone", "hammerhead",
        "basilisk", "manticore", "daedalus", "beatgame", "srank", "allbikes", "weakpoint100",
        "saberkill", "bottles", "wantedsigns", "marathoner", "saberdeflect", "missilekill",
        "grenadekill", "obstakill", "chain30", "skillshot", "rush10", "credits",
        "metro", "factory", "underground"
    };
    const string ALL_ACHIEVE_NAME = "everything";
    public static bool IsInitialized = false;
    
    /// <summary>
    /// Local copies of the two Steam progress stats; they are read in OnUserStatsReceived and
    /// raised by IncrementAchievement.
    /// </summary>
    private static int track_weakpoint100 = 0;
    private static int track_srank = 0;

	void Awake() 
	{
		DontDestroyOnLoad(this);
	}

    void Start()
    {
        // Clears whatever an earlier instance left in the static list; the received-stats handler
        // refills it from Steam.
        unlockedAchievements.Clear();
    }

    void OnEnable()
	{
		// Without Steam no callbacks are registered and both stats flags stay false, so Unlock
		// stays inert.
		if (!SteamManager.Initialized)
			return;
        
		// Cache the GameID for use in the Callbacks
		gameId = new CGameID(SteamUtils.GetAppID());
		
		// Kept in fields so the callback registrations stay referenced while this component lives.
		userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		achievementsStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

        // Reset so the next Update requests stats again and Unlock waits for the new reply.
        _statsRequested = false;
        _statsReceived = false;
    }

    private void Update()
    {
        if (!SteamManager.Initialized)
            return;
        // cache if not done yet
        if (!_statsRequested)
        {
            _statsRequested = SteamUserStats.RequestCurrentStats();
        }

        // save achievements at intervals
        if (_storeStats && IsTimeToStore())
        {
            // On a false return the flag and _lastStore stay as they are, so the store is retried
            // on the next frame.
            if (SteamUserStats.StoreStats())
            {
                _storeStats = false;
                _lastStore = DateTime.Now;
            }
        }
    }

    static bool IsTimeToStore()
    {
        // True once a minute has passed since the last successful store, e.g. a store at time t
        // allows the next one only after t plus 60 seconds.
        return _lastStore.AddMinutes(1) < DateTime.Now;
    }

    void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
			return;
		
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)gameId == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
                _statsReceived = true;
                // Counters are loaded here so later increments continue from Steam's values
                // instead of zero.
                SteamUserStats.GetStat("_weakpoint100", out track_weakpoint100);
                SteamUserStats.GetStat("_srank", out track_srank);
				
                // Get achievements
                foreach (var name in AllAchieving.Concat(new string[] { ALL_ACHIEVE_NAME }))
                {
                    bool unlocked;
                    SteamUserStats.GetAchievement(name, out unlocked);
                    // Adding only when missing and removing only when present makes the list match
                    // Steam without duplicates.
                    if (unlocked && !IsUnlocked(name))
                    {
                        unlockedAchievements.Add(name);
                    }
                    if (!unlocked && IsUnlocked(name))
                    {
                        unlockedAchievements.Remove(name);
                    }
                }
                
                IsInitialized = true;
			}
			else
			{
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}
    
    void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)gameId == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                // A synthetic OK result for this game makes OnUserStatsReceived read back the
                // reverted values from Steam.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)gameId;
                OnUserStatsReceived(callback);
            }
			else
			{
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	//-----------------------------------------------------------------------------
	void OnAchievementStored(UserAchievementStored_t pCallback)
	{
	}

    /// <summary>
    /// Only weakpoint100 and srank are counters: each call raises the matching Steam stat by one
    /// and marks stats for storing; any other name only logs a warning.
    /// </summary>
    public static void IncrementAchievement(string achievement)
    {
        switch (achievement)
        {
            case "weakpoint100":
                SteamUserStats.SetStat("_weakpoint100", ++track_weakpoint100);
                // Progress is shown on every fifth hit, e.g. at 5, 10 and 15 out of 100.
                if (track_weakpoint100 % 5 == 0)
                {
                    SteamUserStats.IndicateAchievementProgress(achievement, (uint)track_weakpoint100, 100);
                }
                _storeStats = true;
                break;
            case "srank":
                SteamUserStats.SetStat("_srank", ++track_srank);
                // srank shows progress on every increment, out of 7.
                SteamUserStats.IndicateAchievementProgress(achievement, (uint)track_srank, 7);
                _storeStats = true;
                break;
            default:
                Debug.LogWarning("Could not increment achievement, it's not able to be incremented. (" + achievement + "): ");
                break;
        }
    }

    public static bool IsUnlocked(string achievement)
    {
        return unlockedAchievements.Contains(achievement);
    }

    public static void Unlock(string achievement)
    {
        // The already-unlocked check also keeps the list free of duplicates and stops the meta
        // achievement from being set twice.
        if (!SteamManager.Initialized || !_statsReceived || DataManager.saveData.godMode || IsUnlocked(achievement))
            return;
        
        SteamUserStats.SetAchievement(achievement);
        _storeStats = true;
        unlockedAchievements.Add(achievement);
        
        // Each new unlock checks again whether the meta achievement is now earned.
        CheckAllAchiever();
    }
    
    /// <summary>
    /// Returns at the first missing achievement; only when all are present does it unlock the meta
    /// one, and since that name is not in AllAchieving the nested call does not loop.
    /// </summary>
    static void CheckAllAchiever()
    {
        foreach (var name in AllAchieving)
        {
            if (!IsUnlocked(name))
            {
                return;
            }
        }
        Unlock(ALL_ACHIEVE_NAME);
    }
}
