/*
 * Steam-backed leaderboard driven by Steamworks.NET CallResults. The work is asynchronous:
 * RequestLeaderBoard looks up a board by name and keeps its handle, DownloadScores fetches global
 * ranks 1 to 100 into leaderboardList, and UploadScore submits a keep-best score. Each call stores
 * its callback in a field that the matching handler runs once and clears when Steam answers,
 * inside SteamAPI.RunCallbacks. Rank, score and row queries then read that cached download. In
 * debug mode several calls skip Steam and return fixed figures or generated rows.
 */
using System.Collections.Generic;
using Steamworks;
using GalnoLio.Utils;

namespace GalnoLio.Steam
{
    /// <summary>
    /// Leaderboard row that also carries the entry's Steam ID, which IsPlayer compares with the
    /// local user.
    /// </summary>
    public class SteamLeaderBoardData : LeaderBoardData
    {
        public readonly CSteamID CSteamId;

        public SteamLeaderBoardData(CSteamID steamId, int rank, string name, int score) :
            base(rank, name, score) {
            this.CSteamId = steamId;
        }
    }

    public class SteamLeaderBoard : LeaderBoard
    {
        /// <summary>
        /// Handle set by OnLeaderboardFindResult; while it is zero, UploadScore and DownloadScores
        /// return false without contacting Steam.
        /// </summary>
        private SteamLeaderboard_t m_SteamLeaderboard;
        /// <summary>
        /// Handle and count of the last download; GetDataList and DebugLeaderBoard read entries
        /// from it by 0-based index.
        /// </summary>
        private SteamLeaderboardEntries_t m_SteamLeaderboardEntries;
        private int m_SteamLeaderboardEntriesCount;

        public int LeaderboardEntryCount => m_SteamLeaderboardEntriesCount;

        public override int LeaderBoardCount {
            get {
                // Debug mode reports a fixed 100 rows instead of the download size.
                if (debugMode) {
                    return 100;
                }

                return leaderboardList.Count;
            }
        }

        /// <summary>
        /// Copy of the last download, at most 100 entries. GetUserEntry searches only this list, so
        /// rank and score lookups see nothing beyond it.
        /// </summary>
        protected List<LeaderboardEntry_t> leaderboardList = new List<LeaderboardEntry_t>();

        /// <summary>
        /// Created in Init and left null if the SDK was down at that point; SteamService reruns
        /// Init once Steam starts.
        /// </summary>
        private CallResult<LeaderboardFindResult_t> OnLeaderboardFindResultCallResult;
        private CallResult<LeaderboardScoresDownloaded_t> OnLeaderboardScoresDownloadedCallResult;
        private CallResult<LeaderboardScoreUploaded_t> OnLeaderboardScoreUploadedCallResult;

        /// <summary>
        /// One pending callback per operation; a new request replaces one that hasn't been answered
        /// yet.
        /// </summary>
        public System.Action DownloadScoresCallback;
        public System.Action FindLeaderBoardCallback;
        public System.Action UploadScoreCallback;

        private void ClearAllCallbacks() {
            DownloadScoresCallback = null;
            FindLeaderBoardCallback = null;
            UploadScoreCallback = null;
        }

        public override void Init() {
            if (!SDKService.Initialized) {
                return;
            }

            var name = SteamFriends.GetPersonaName();
            Logger.LogToFile("Name: " + name);

            // Each CallResult delivers its Steam response to the matching handler below.
            OnLeaderboardFindResultCallResult =
                CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
            OnLeaderboardScoresDownloadedCallResult =
                CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
            OnLeaderboardScoreUploadedCallResult =
                CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
        }

        protected override void OnUnload() {
            ClearAllCallbacks();
        }

        public override bool IsPlayer(LeaderBoardData data) {
            if (!SDKService.Initialized) {
                return false;
            }

            // Expects a SteamLeaderBoardData, such as the rows GetDataList returns, because the ID
            // comparison needs CSteamId.
            var steamData = data as SteamLeaderBoardData;

            var userId = GetUserSteamId();
            var isPlayer = userId.Equals(steamData.CSteamId);
            return isPlayer;
        }

        public override void RequestLeaderBoard(string name, System.Action callback) {
            // With debug mode or no SDK the callback runs at once, so the caller carries on
            // without a board.
            if (debugMode) {
                callback();
                return;
            }

            if (!SDKService.Initialized) {
                callback();
                return;
            }

            // The handle arrives later in OnLeaderboardFindResult, which then runs the stored
            // callback.
            SteamAPICall_t hSteamApiCall = SteamUserStats.FindLeaderboard(name);
            OnLeaderboardFindResultCallResult.Set(hSteamApiCall);
            FindLeaderBoardCallback = callback;

            return;
        }

        public override bool UploadScore(int score, System.Action callback = null) {
            if (debugMode) {
                callback?.Invoke();
                return false;
            }

            if (!SDKService.Initialized) {
                callback?.Invoke();
                return false;
            }

            // Returns false without running the callback when RequestLeaderBoard has not yet found
            // a board.
            if (m_SteamLeaderboard == new SteamLeaderboard_t(0)) return false;

            // KeepBest makes Steam keep the player's better score by the board's sort order; no
            // extra details are attached.
            SteamAPICall_t hSteamApiCall = SteamUserStats.UploadLeaderboardScore(
                m_SteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score,
                null, 0
            );

            OnLeaderboardScoreUploadedCallResult.Set(hSteamApiCall);
            // A null callback is stored too, replacing any upload callback still pending.
            UploadScoreCallback = callback;
            return true;
        }

        public override bool DownloadScores(System.Action callback) {
            if (debugMode) {
                callback?.Invoke();
                return true;
            }

            if (!SDKService.Initialized) {
                callback?.Invoke();
                return false;
            }

            if (m_SteamLeaderboard == new SteamLeaderboard_t(0)) return false;

            // Global request for ranks 1 through 100 inclusive.
            SteamAPICall_t hSteamApiCall = SteamUserStats.DownloadLeaderboardEntries(
                m_SteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 100
            );
            OnLeaderboardScoresDownloadedCallResult.Set(hSteamApiCall);

            // A null callback leaves an earlier pending download callback in place.
            if (callback != null) {
                DownloadScoresCallback = null;
                DownloadScoresCallback = callback;
            }

            return true;
        }

        public override void DebugLeaderBoard() {
            for (int index = 0; index < m_SteamLeaderboardEntriesCount; index++) {
                LeaderboardEntry_t lbEntry;
                SteamUserStats.GetDownloadedLeaderboardEntry(
                    m_SteamLeaderboardEntries, index, out lbEntry, null, 0
                );
                CSteamID userID = lbEntry.m_steamIDUser;

                string userName = SteamFriends.GetFriendPersonaName(userID);
                int score = lbEntry.m_nScore;
                int rank = lbEntry.m_nGlobalRank;

                Logger.Log("Rank: " + rank + "Score: " + score);
            }
        }

        public override int GetUserRank() {
            if (debugMode) return 23;

            // 101 comes back when the SDK is down or the user is not among the downloaded rows.
            int result = 101;
            if (!SDKService.Initialized) return result;

            CSteamID steamID = SteamUser.GetSteamID();

            LeaderboardEntry_t userEntry = GetUserEntry(steamID);
            // GetUserEntry marks a missing match with a zero Steam ID.
            if (userEntry.m_steamIDUser.m_SteamID != 0) {
                result = userEntry.m_nGlobalRank;
            }

            return result;
        }

        public override int GetUserScore() {
            if (debugMode) return 300000;

            // Score is 0 when the SDK is down or the user has no downloaded row.
            int result = 0;
            if (!SDKService.Initialized) return result;

            CSteamID steamID = SteamUser.GetSteamID();
            LeaderboardEntry_t userEntry = GetUserEntry(steamID);

            if (userEntry.m_steamIDUser.m_SteamID != 0) {
                result = userEntry.m_nScore;
            }

            return result;
        }

        private static CSteamID GetUserSteamId() {
            return SteamUser.GetSteamID();
        }

        /// <summary>
        /// Linear search of the cached download. With no match it returns an entry whose Steam ID
        /// is 0, which callers test for.
        /// </summary>
        private LeaderboardEntry_t GetUserEntry(CSteamID id) {
            for (int i = 0; i < leaderboardList.Count; i++) {
                LeaderboardEntry_t user = leaderboardList[i];
                if (user.m_steamIDUser == id) return user;
            }

            var nullUser = new LeaderboardEntry_t() {m_steamIDUser = new CSteamID(0)};
            return nullUser;
        }

        /// <summary>
        /// True only when the SDK is up and the local user appears in the last download.
        /// </summary>
        public bool IsExistUserEntry() {
            if (!SDKService.Initialized) {
                return false;
            }

            if (GetUserEntry(GetUserSteamId()).m_steamIDUser.m_SteamID != 0) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// from and to are 1-based inclusive positions.
        /// </summary>
        public override List<LeaderBoardData> GetDataList(int from, int to) {
            List<LeaderBoardData> boardData = new List<LeaderBoardData>();

            if (debugMode) {
                // Debug rows use i as both ID and rank, a name padded to two digits, and a score
                // of 60000 - 100*(100 - i). For example, i = 1 gives player01 with 50100, and i =
                // 100 gives player100 with 60000.
                for (int i = from; i <= to; i++) {
                    boardData.Add(new SteamLeaderBoardData(new CSteamID(System.Convert.ToUInt64(i)), i,
                                                           $"player{i:D2}", 60000 - 100 * (100 - i)));
                }

                return boardData;
            }

            // The download is 0-based, so from 1 to 10 reads entries 0 through 9; to must not
            // exceed the downloaded count.
            for (int index = from - 1; index < to; index++) {
                LeaderboardEntry_t lbEntry;
                SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index, out lbEntry, null, 0);
                CSteamID userID = lbEntry.m_steamIDUser;

                string userName = SteamFriends.GetFriendPersonaName(userID);
                int score = lbEntry.m_nScore;
                int rank = lbEntry.m_nGlobalRank;
                var data = new SteamLeaderBoardData(userID, rank, userName, score);
                boardData.Add(data);
            }

            return boardData;
        }

        private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {
            Logger.Log("[" + LeaderboardFindResult_t.k_iCallback + " - LeaderboardFindResult] - " +
                pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_bLeaderboardFound);
            // The handle is kept and the callback run only when Steam reports the board found;
            // otherwise the callback stays stored and is not called.
            if (pCallback.m_bLeaderboardFound != 0) {
                m_SteamLeaderboard = pCallback.m_hSteamLeaderboard;
                if (FindLeaderBoardCallback != null) {
                    FindLeaderBoardCallback();
                    FindLeaderBoardCallback = null;
                }
            }

            return;
        }

        private void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure) {
            Logger.Log("[" + LeaderboardScoresDownloaded_t.k_iCallback + " - LeaderboardScoresDownloaded] - " +
                pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_hSteamLeaderboardEntries +
                " -- " + pCallback.m_cEntryCount);

            m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
            m_SteamLeaderboardEntriesCount = pCallback.m_cEntryCount;
            // Cleared first so rows from an earlier download don't linger beside the new ones.
            leaderboardList.Clear();

            for (var i = 0; i < m_SteamLeaderboardEntriesCount; i++) {
                LeaderboardEntry_t lbEntry;
                SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, i, out lbEntry, null, 0);

                Logger.Log(lbEntry.m_nGlobalRank + " " + lbEntry.m_nScore + " " + lbEntry.m_steamIDUser);

                // Entries are copied out here so later rank and score lookups don't call into
                // Steam.
                leaderboardList.Add(lbEntry);
            }

            // Runs after the list is filled, so the callback can read rank, score and rows
            // straight away.
            if (DownloadScoresCallback != null) {
                DownloadScoresCallback();
                DownloadScoresCallback = null;
            }
        }

        private void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
            Logger.Log("[" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " + pCallback.m_bSuccess +
                " -- " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_nScore + " -- " +
                pCallback.m_bScoreChanged + " -- " + pCallback.m_nGlobalRankNew + " -- " +
                pCallback.m_nGlobalRankPrevious);
            // The upload callback runs whatever the result; m_bSuccess and the new rank are only
            // logged.
            if (UploadScoreCallback != null) {
                UploadScoreCallback();
                UploadScoreCallback = null;
            }

            return;
        }
    }
}
