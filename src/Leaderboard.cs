/*
 * Wraps one Steam leaderboard as a static service. On load it looks the board up, then downloads
 * three lists (top global, around the user, friends) into shared lists that UI code reads. Each
 * download is asynchronous through a CallResult, and each handler clears and refills its own list.
 * UpdateScore uploads only scores above the best one known locally, and a finished upload triggers
 * a fresh download of all three lists. Nothing is requested until both Init ran with Steam up and
 * the find request succeeded.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public static class Leaderboard
{
    const string LB_NAME = "RunnerHighScore";
    /// <summary>
    /// Rows per request: ranks 1 to 10 for global and friends, and the size of the around-user
    /// window.
    /// </summary>
    const int QUERY_COUNT = 10;
    /// <summary>
    /// Steam keeps the higher of the uploaded and stored score.
    /// </summary>
    const ELeaderboardUploadScoreMethod LB_METHOD = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;

    /// <summary>
    /// Best score known for this user, taken from the global download or the last upload;
    /// UpdateScore compares new scores against it.
    /// </summary>
    public static long currentUserHighScore = 0;

    static bool _classInitialized = false;
    static CSteamID _currentUser;
    static SteamLeaderboard_t _leaderboard;
    static bool _leaderboardInitialized = false;
    /// <summary>
    /// Every public entry point checks this, directly or through GetLeaderboardEntries, and does
    /// nothing while it is false.
    /// </summary>
    public static bool IsInitialized
    {
        get { return _classInitialized && _leaderboardInitialized; }
    }
    /// <summary>
    /// Held in static fields so the pending requests stay referenced until their results arrive.
    /// </summary>
    static CallResult<LeaderboardScoreUploaded_t> uploadResult = new CallResult<LeaderboardScoreUploaded_t>();
    static CallResult<LeaderboardScoresDownloaded_t> downloadResultGlobal = new CallResult<LeaderboardScoresDownloaded_t>();
    static CallResult<LeaderboardScoresDownloaded_t> downloadResultLocal = new CallResult<LeaderboardScoresDownloaded_t>();
    static CallResult<LeaderboardScoresDownloaded_t> downloadResultFriends = new CallResult<LeaderboardScoresDownloaded_t>();

    public static List<LeaderboardElement> globalLeaderboard = new List<LeaderboardElement>();
    public static List<LeaderboardElement> localLeaderboard = new List<LeaderboardElement>();
    public static List<LeaderboardElement> friendLeaderboard = new List<LeaderboardElement>();
    /// <summary>
    /// Points at whichever of the three lists the slideshow currently selects.
    /// </summary>
    public static List<LeaderboardElement> displayedLeaderboard = new List<LeaderboardElement>();

    /// <summary>
    /// Runs once after the first scene loads; if Steam is not ready at that point, the class stays
    /// uninitialized for the session.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        if (!SteamManager.Initialized)
            return;

        _currentUser = SteamUser.GetSteamID();
        SteamAPICall_t leaderboardRequest = SteamUserStats.FindLeaderboard(LB_NAME);
        CallResult<LeaderboardFindResult_t> callResult = new CallResult<LeaderboardFindResult_t>();
        callResult.Set(leaderboardRequest, OnLeaderboardFindResult);
        // This only records that the find request was sent; the board handle is usable once
        // OnLeaderboardFindResult succeeds.
        _classInitialized = true;
    }

    static void OnLeaderboardFindResult(LeaderboardFindResult_t callback, bool failed)
    {
        // On failure IsInitialized stays false for the whole session.
        if (failed)
            return;
        _leaderboard = callback.m_hSteamLeaderboard;
        _leaderboardInitialized = true;
        // Fills all three lists right after the board is found.
        GetLeaderboardEntries();
    }

    static void GetLeaderboardEntries()
    {
        if (!IsInitialized)
            return;

        var downloadRequestGlobal = SteamUserStats.DownloadLeaderboardEntries(
            _leaderboard, 
            ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 
            1, QUERY_COUNT);
        downloadResultGlobal.Set(downloadRequestGlobal, OnLeaderboardDownloadGlobal);

        // Offsets -4 to 5 around the user, i.e. 4 rows above, the user and 5 below, so up to ten
        // rows with the user fifth.
        var downloadRequestLocal = SteamUserStats.DownloadLeaderboardEntries(
            _leaderboard,
            ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser,
            -QUERY_COUNT/2 + 1, QUERY_COUNT/2);
        downloadResultLocal.Set(downloadRequestLocal, OnLeaderboardDownloadLocal);

        var downloadRequestFriends = SteamUserStats.DownloadLeaderboardEntries(
            _leaderboard,
            ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends,
            1, QUERY_COUNT);
        downloadResultFriends.Set(downloadRequestFriends, OnLeaderboardDownloadFriend);

    }

    static void OnLeaderboardDownloadGlobal(LeaderboardScoresDownloaded_t callback, bool failed)
    {
        if (failed)
            return;

        globalLeaderboard.Clear();

        // Each entry is read by index from the downloaded handle; no extra details are requested,
        // hence the null array and zero length.
        for (var entryIndex = 0; entryIndex < callback.m_cEntryCount; entryIndex++)
        {
            LeaderboardEntry_t leaderboardEntry;
            SteamUserStats.GetDownloadedLeaderboardEntry(
                callback.m_hSteamLeaderboardEntries,
                entryIndex,
                out leaderboardEntry,
                null,
                0);
            string name = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser);
            bool isUser = leaderboardEntry.m_steamIDUser == _currentUser;
            globalLeaderboard.Add(new LeaderboardElement(
                leaderboardEntry.m_nGlobalRank,
                name,
                leaderboardEntry.m_nScore,
                isUser));
            // Only an entry inside the global top ten updates the saved and known high score; a
            // user ranked below keeps the values already stored.
            if (isUser)
            {
                DataManager.saveData.arcadeHighScore = leaderboardEntry.m_nScore;
                currentUserHighScore = leaderboardEntry.m_nScore;
            }
        }
    }

    /// <summary>
    /// Same as the global handler, but it never touches the saved high score.
    /// </summary>
    static void OnLeaderboardDownloadLocal(LeaderboardScoresDownloaded_t callback, bool failed)
    {
        if (failed)
            return;

        localLeaderboard.Clear();

        for (var entryIndex = 0; entryIndex < callback.m_cEntryCount; entryIndex++)
        {
            LeaderboardEntry_t leaderboardEntry;
            SteamUserStats.GetDownloadedLeaderboardEntry(
                callback.m_hSteamLeaderboardEntries,
                entryIndex,
                out leaderboardEntry,
                null,
                0);
            string name = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser);
            bool isUser = leaderboardEntry.m_steamIDUser == _currentUser;
            localLeaderboard.Add(new LeaderboardElement(
                leaderboardEntry.m_nGlobalRank,
                name,
                leaderboardEntry.m_nScore,
                isUser));
        }
    }

    /// <summary>
    /// Same as the local handler, for the friends list.
    /// </summary>
    static void OnLeaderboardDownloadFriend(LeaderboardScoresDownloaded_t callback, bool failed)
    {
        if (failed)
            return;

        friendLeaderboard.Clear();

        for (var entryIndex = 0; entryIndex < callback.m_cEntryCount; entryIndex++)
		{
            LeaderboardEntry_t leaderboardEntry;
            SteamUserStats.GetDownloadedLeaderboardEntry(
                callback.m_hSteamLeaderboardEntries, 
                entryIndex, 
                out leaderboardEntry, 
                null,
                0);
            string name = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser);
            bool isUser = leaderboardEntry.m_steamIDUser == _currentUser;
            friendLeaderboard.Add(new LeaderboardElement(
                leaderboardEntry.m_nGlobalRank,
                name, 
                leaderboardEntry.m_nScore,
                isUser));
		}
    }

    /// <summary>
    /// Uploads only a new personal best, e.g. with a known best of 1200, a score of 1100 does
    /// nothing while 1500 sets the local and saved best to 1500 and uploads it.
    /// </summary>
    public static void UpdateScore(int yourScore)
    {
        if (!IsInitialized)
            return;

        if (currentUserHighScore < yourScore)
        {
            currentUserHighScore = yourScore;
            DataManager.saveData.arcadeHighScore = yourScore;

            var uploadRequest = SteamUserStats.UploadLeaderboardScore(_leaderboard, LB_METHOD, yourScore, null, 0);
            uploadResult.Set(uploadRequest, OnLeaderboardUploadResult);
        }
    }

    static void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t callback, bool failed)
    {
        // Refreshes all three lists whether the upload failed or not.
        GetLeaderboardEntries();
    }

    public static void GetLeaderboardResults()
    {
        GetLeaderboardEntries();
    }
}

/// <summary>
/// Read-only row of a downloaded leaderboard; IsUser marks the local player's entry.
/// </summary>
public class LeaderboardElement
{
    public readonly int Rank;
    public readonly string GamerTag;
    public readonly int Score;
    public readonly bool IsUser;

    public LeaderboardElement(int rank, string gamerTag, int score, bool isUser)
    {
        Rank = rank;
        GamerTag = gamerTag;
        Score = score;
        IsUser = isUser;
    }
}
