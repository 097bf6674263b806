/*
 * An abstract leaderboard backend plus the entry type it returns. Subclasses implement setup and
 * unload, the player's rank and score, requests, uploads and downloads with completion callbacks,
 * and range queries. The base class only keeps a debug flag.
 */
using System;
using System.Collections.Generic;

namespace GalnoLio
{
    public abstract class LeaderBoard
    {
        public abstract int LeaderBoardCount { get; }

        protected bool debugMode = false;
        public bool IsDebugMode{ get => debugMode; }

        public abstract void Init();
        protected abstract void OnUnload();
        public abstract bool IsPlayer(LeaderBoardData data);
        public void SetDebugMode(bool flag) => debugMode = flag;
        /// <summary>
        /// Public wrapper, so callers unload through the base class while subclasses implement only
        /// the protected OnUnload.
        /// </summary>
        public void Unload() => OnUnload();

        public abstract int GetUserRank();
        public abstract int GetUserScore();
        public abstract void RequestLeaderBoard(string name, Action callback);
        public abstract bool UploadScore(int score, Action callback = null);
        public abstract bool DownloadScores(Action callback);
        public abstract List<LeaderBoardData> GetDataList(int from, int to);

        public abstract void DebugLeaderBoard();
    }

    public abstract class LeaderBoardData
    {
        /// <summary>
        /// Rank stays writable, while Name and Score are fixed once the constructor sets them.
        /// </summary>
        public int Rank;
        public readonly string Name;
        public readonly int Score;

        protected LeaderBoardData(int rank, string name, int score)
        {
            Rank = rank;
            Name = name;
            Score = score;
        }
    }
}
