// Stand-in for Steamworks.NET's SteamUserStats: keeps each user's stats, achievements and leaderboard scores in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>Set when the signed-in user's stats have arrived; until then stats can't be read or set.</summary>
        internal static bool received;

        static readonly Dictionary<(CSteamID, string), int> stats = new();
        static readonly HashSet<(CSteamID, string)> achievements = new();
        static readonly Dictionary<string, SteamLeaderboard_t> boardsByName = new();
        static readonly List<List<(CSteamID user, int score)>> boards = new();
        static readonly List<LeaderboardEntry_t[]> downloads = new();

        static ulong GameId => (ulong)new CGameID(SteamUtils.GetAppID());

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.running)
                return false;
            SteamAPI.Queue(() =>
            {
                received = true;
                Callback<UserStatsReceived_t>.Raise(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            });
            return true;
        }

        public static bool StoreStats()
        {
            if (received)
                SteamAPI.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            return received;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            // Any name counts as a stat here, and unset ones read 0, whereas Steam returns false
            // for a name the app doesn't define.
            pData = received ? stats.GetValueOrDefault((SteamAPI.user, pchName)) : 0;
            return received;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (received)
                stats[(SteamAPI.user, pchName)] = nData;
            return received;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = received && achievements.Contains((SteamAPI.user, pchName));
            return received;
        }

        public static bool SetAchievement(string pchName)
        {
            if (received)
                achievements.Add((SteamAPI.user, pchName));
            return received;
        }

        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
        {
            if (received)
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = GameId, m_rgchAchievementName = pchName, m_nCurProgress = nCurProgress, m_nMaxProgress = nMaxProgress });
            return received;
        }

        /// <summary>Finds the board by name; the stand-in makes an empty one the first time a name is asked for.</summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            if (!boardsByName.TryGetValue(pchLeaderboardName, out var board))
            {
                boards.Add(new List<(CSteamID, int)>());
                boardsByName[pchLeaderboardName] = board = new SteamLeaderboard_t((ulong)boards.Count);
            }
            return SteamAPI.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = board, m_bLeaderboardFound = 1 });
        }

        /// <summary>Keeps the user's better score; a new best moves the entry behind earlier equal scores.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            if (!SteamAPI.running)
                return default;
            // The score method, pScoreDetails and cScoreDetailsCount are ignored here, whereas
            // Steam stores up to 64 detail ints with the entry.
            var board = boards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1];
            int old = board.FindIndex(e => e.user == SteamAPI.user);
            bool changed = old < 0 || board[old].score < nScore;
            if (changed)
            {
                if (old >= 0)
                    board.RemoveAt(old);
                board.Add((SteamAPI.user, nScore));
            }
            return SteamAPI.Call(new LeaderboardScoreUploaded_t { m_bSuccess = 1, m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore, m_bScoreChanged = (byte)(changed ? 1 : 0) });
        }

        /// <summary>
        /// Global takes ranks nRangeStart to nRangeEnd. Around-user takes offsets from the user's rank, moved to stay
        /// inside the board, and nothing if the user has no score. Friends: the stand-in keeps no friends list, so only
        /// the user's own entry.
        /// </summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            var ranked = boards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1].OrderByDescending(e => e.score)
                .Select((e, i) => new LeaderboardEntry_t { m_steamIDUser = e.user, m_nGlobalRank = i + 1, m_nScore = e.score }).ToList();
            int count = nRangeEnd - nRangeStart + 1;
            int userIndex = ranked.FindIndex(e => e.m_steamIDUser == SteamAPI.user);
            IEnumerable<LeaderboardEntry_t> entries = eLeaderboardDataRequest switch
            {
                ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal => ranked.Skip(nRangeStart - 1).Take(count),
                ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser when userIndex >= 0 =>
                    ranked.Skip(Math.Max(0, Math.Min(userIndex + nRangeStart, ranked.Count - count))).Take(count),
                ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends => ranked.Skip(userIndex).Take(userIndex < 0 ? 0 : 1),
                _ => ranked.Take(0)
            };
            downloads.Add(entries.ToArray());
            return SteamAPI.Call(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)downloads.Count),
                m_cEntryCount = downloads[^1].Length
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            // pDetails and cDetailsMax are ignored and no details are written, whereas Steam
            // copies the entry's details into pDetails.
            var entries = downloads[(int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1];
            bool found = index >= 0 && index < entries.Length;
            pLeaderboardEntry = found ? entries[index] : default;
            return found;
        }
    }
}
