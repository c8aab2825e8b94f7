// Stand-in for Steamworks.NET's handles, ids, enums and callback structs that the game uses.
namespace Steamworks
{
    public readonly record struct CSteamID(ulong m_SteamID);
    public readonly record struct SteamAPICall_t(ulong m_SteamAPICall);
    public readonly record struct SteamLeaderboard_t(ulong m_SteamLeaderboard);
    public readonly record struct SteamLeaderboardEntries_t(ulong m_SteamLeaderboardEntries);

    public readonly struct CGameID
    {
        readonly ulong id;

        public CGameID(uint appId) { id = appId; }

        public static explicit operator ulong(CGameID gameId) => gameId.id;
    }

    public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8 }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal,
        k_ELeaderboardDataRequestGlobalAroundUser,
        k_ELeaderboardDataRequestFriends
    }

    /// <summary>Only KeepBest is used, so the stand-in always keeps the better score.</summary>
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest = 1 }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    /// <summary>
    /// Lacks the detail count and UGC handle that Steamworks.NET's entry carries.
    /// </summary>
    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    /// <summary>
    /// Lacks Steamworks.NET's new and previous global rank fields, so an upload reports no rank.
    /// </summary>
    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
    }
}
