// Stand-in for Steamworks.NET (no registry serves it): SteamUserStats, the user's achievements and the leaderboards.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>
        /// The app's leaderboards as set up on the Steamworks side, by name: true when lower scores
        /// rank first. SpeedRun holds boss-rush times in milliseconds.
        /// </summary>
        private static readonly Dictionary<string, bool> appLeaderboards = new Dictionary<string, bool>
        {
            { "SpeedRun", true },
        };

        private static readonly Dictionary<ulong, LeaderboardEntry_t[]> downloadedEntries = new Dictionary<ulong, LeaderboardEntry_t[]>();
        private static ulong lastEntriesHandle;

        /// <summary>
        /// The current user's achievements as set in this run; StoreStats writes them to the store.
        /// </summary>
        private static HashSet<string> achievements;

        private static HashSet<string> Achievements
        {
            get
            {
                if (achievements == null)
                {
                    LoadCurrentStats();
                }

                return achievements;
            }
        }

        internal static void LoadCurrentStats()
        {
            achievements = new HashSet<string>(SteamStore.CurrentUser.Achievements);
        }

        public static bool RequestCurrentStats()
        {
            LoadCurrentStats();
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = Achievements.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            Achievements.Add(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            Achievements.Remove(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            SteamStore.CurrentUser.Achievements = Achievements.OrderBy(name => name, StringComparer.Ordinal).ToList();
            SteamStore.Save();
            return true;
        }

        /// <summary>
        /// Finds a board by name. A board the app sets up is made on its first find; any other name
        /// never made gives m_bLeaderboardFound = 0.
        /// </summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            var boards = SteamStore.Data.Leaderboards;
            var board = boards.Find(b => b.Name == pchLeaderboardName);
            if (board == null && appLeaderboards.TryGetValue(pchLeaderboardName, out var ascending))
            {
                board = new BoardData { Id = (ulong)boards.Count + 1, Name = pchLeaderboardName, Ascending = ascending };
                boards.Add(board);
                SteamStore.Save();
            }

            var result = new LeaderboardFindResult_t();
            if (board != null)
            {
                result.m_hSteamLeaderboard = new SteamLeaderboard_t(board.Id);
                result.m_bLeaderboardFound = 1;
            }

            return SteamAPI.QueueResult(result);
        }

        /// <summary>
        /// KeepBest replaces the user's score only with a better one (by the board's sort order),
        /// ForceUpdate always. Ranks are 1-based; the previous rank is 0 when the user had no entry.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard,
            ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            var result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
            var board = FindBoard(hSteamLeaderboard);
            var keepBest = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
            var forceUpdate = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate;

            if (board != null && (keepBest || forceUpdate))
            {
                var userId = SteamStore.UserSteamId;
                var entry = board.Entries.Find(e => e.SteamId == userId);
                var previousRank = RankOf(board, userId);
                var better = entry == null || (board.Ascending ? nScore < entry.Score : nScore > entry.Score);
                var changed = entry == null || (entry.Score != nScore && (forceUpdate || better));

                if (changed)
                {
                    board.Entries.Remove(entry);
                    board.Entries.Add(new EntryData { SteamId = userId, Score = nScore });
                    SteamStore.Save();
                }

                result.m_bSuccess = 1;
                result.m_bScoreChanged = (byte)(changed ? 1 : 0);
                result.m_nGlobalRankNew = RankOf(board, userId);
                result.m_nGlobalRankPrevious = previousRank;
            }

            return SteamAPI.QueueResult(result);
        }

        /// <summary>
        /// Global takes ranks nRangeStart to nRangeEnd (1-based, inclusive); GlobalAroundUser takes
        /// the user's rank plus nRangeStart to plus nRangeEnd (nothing when the user has no entry);
        /// Friends gives the user's own entry only. Ranges are cut to the board.
        /// </summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard,
            ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            var entries = new List<LeaderboardEntry_t>();
            var board = FindBoard(hSteamLeaderboard);

            if (board != null)
            {
                var ranked = Ranked(board);
                var userIndex = ranked.FindIndex(e => e.SteamId == SteamStore.UserSteamId);
                int first;
                int last;

                if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal)
                {
                    first = nRangeStart - 1;
                    last = nRangeEnd - 1;
                }
                else if (userIndex < 0)
                {
                    first = 0;
                    last = -1;
                }
                else if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
                {
                    first = userIndex + nRangeStart;
                    last = userIndex + nRangeEnd;
                }
                else
                {
                    first = userIndex;
                    last = userIndex;
                }

                first = Math.Max(first, 0);
                last = Math.Min(last, ranked.Count - 1);
                for (var i = first; i <= last; i++)
                {
                    entries.Add(new LeaderboardEntry_t
                    {
                        m_steamIDUser = new CSteamID(ranked[i].SteamId),
                        m_nGlobalRank = i + 1,
                        m_nScore = ranked[i].Score,
                    });
                }
            }

            lastEntriesHandle++;
            downloadedEntries[lastEntriesHandle] = entries.ToArray();

            var result = new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(lastEntriesHandle),
                m_cEntryCount = entries.Count,
            };
            return SteamAPI.QueueResult(result);
        }

        /// <summary>
        /// Reads entry index (0-based) of a finished download; false and an empty entry when there
        /// is no such entry.
        /// </summary>
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index,
            out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            if (downloadedEntries.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out var entries)
                && index >= 0 && index < entries.Length)
            {
                pLeaderboardEntry = entries[index];
                return true;
            }

            pLeaderboardEntry = new LeaderboardEntry_t();
            return false;
        }

        private static BoardData FindBoard(SteamLeaderboard_t handle)
        {
            return SteamStore.Data.Leaderboards.Find(b => b.Id == handle.m_SteamLeaderboard);
        }

        private static List<EntryData> Ranked(BoardData board)
        {
            return board.Ascending
                ? board.Entries.OrderBy(e => e.Score).ToList()
                : board.Entries.OrderByDescending(e => e.Score).ToList();
        }

        private static int RankOf(BoardData board, ulong steamId)
        {
            return Ranked(board).FindIndex(e => e.SteamId == steamId) + 1;
        }
    }
}
