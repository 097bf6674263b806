/*
 * Achievement backend over Steamworks.NET. Each public method returns early, or returns false for
 * the query, while the SDK service isn't initialized. Achievements are addressed by the API name
 * that AchievementConfig gives each enum value. Unlocking sets one achievement and stores stats at
 * once, while clearing resets every configured name before a single store.
 */
using Steamworks;
using QualeLia;

namespace GalnoLio.Steam
{
    public class SteamAchieveController : AchievementController
    {
        private CGameID gameId;

        public override void Init()
        {
            if (!SDKService.Initialized) {
                return;
            }

            // Steam needs the user's current stats requested before achievements can be read or
            // set.
            gameId = new CGameID(SteamUtils.GetAppID());
            bool success = SteamUserStats.RequestCurrentStats();
        }

        public override void UnlockAchievement(AchievementEnum targetAchievementEnum) {
            if (!SDKService.Initialized) {
                return;
            }

            var name = AchievementConfig.GetAchievementName(targetAchievementEnum);
            // The empty string fills the description; only the name reaches Steam through the
            // protected overload.
            var achievement = new QualeLia.Achievement(targetAchievementEnum, name, "");
            UnlockAchievement(achievement);
        }

        public override bool IsAchievementUnlock(AchievementEnum targetAchievementEnum) {
            if (!SDKService.Initialized) {
                return false;
            }

            var name = AchievementConfig.GetAchievementName(targetAchievementEnum);
            SteamUserStats.GetAchievement(name, out var achieved);
            return achieved;
        }

        public override void ClearAchievements() {
            if (!SDKService.Initialized) {
                return;
            }

            var dict = AchievementConfig.GetDictOfAchievement();

            foreach (var keyValue in dict) {
                var name = keyValue.Value;
                SteamUserStats.ClearAchievement(name);
            }

            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// There is no SDK check here; this method is reached through the public overload, which
        /// does the check.
        /// </summary>
        protected override void UnlockAchievement(QualeLia.Achievement steamAchievement) {
            steamAchievement.IsAchieved = true;

            var name = steamAchievement.Name;
            SteamUserStats.SetAchievement(name);
            SteamUserStats.StoreStats();
        }
    }
}
