/*
 * An abstract platform service holding an achievement controller and a leaderboard. Both fields
 * start null for subclasses to assign, and the static isInited flag is shared by every instance
 * through Initialized.
 */
using Nez;
using QualeLia;

namespace GalnoLio
{
    /// <summary>
    /// 网络服务，包含所有平台使用的网络服务
    /// </summary>
    public abstract class SDKService : GlobalManager
    {
        protected static bool isInited = false;

        protected AchievementController achievementController = null;
        protected LeaderBoard leaderBoard = null;


        public abstract void Init();

        public static bool Initialized { get => isInited; }
        public AchievementController AchievementController { get => achievementController; }
        public LeaderBoard LeaderBoard { get => leaderBoard; }
    }
}
