/*
 * Starts the Steam API and owns the achievement controller and the leaderboard, creating both even
 * when SteamAPI.Init fails. Their own Init then returns early until a retry in Update succeeds and
 * runs them again. While Steam is up, Update pumps SteamAPI.RunCallbacks, which delivers the
 * leaderboard's pending results, so Update has to be called every frame.
 */
using Steamworks;
using GalnoLio.Utils;

namespace GalnoLio.Steam
{
    public class SteamService : SDKService
    {
        private int counter = 0;
        private int retries = 0;

        public SteamAchieveController SteamAchieveController {
            get => achievementController as SteamAchieveController;
        }

        public SteamLeaderBoard SteamLeaderBoard {
            get => leaderBoard as SteamLeaderBoard;
        }

        public override void Init() {
            isInited = SteamAPI.Init();

            achievementController = new SteamAchieveController();
            achievementController.Init();

            leaderBoard = new SteamLeaderBoard();
            leaderBoard.Init();
        }

        public override void Update() {
            if (isInited) {
                SteamAPI.RunCallbacks();
            }
            else {
                // Init is tried again every 600 frames, at most 10 times; the controller and the
                // board, which skipped their init without the SDK, are set up once it succeeds.
                if (retries >= 10) {
                    return;
                }

                counter++;

                // At 60 fps that is one attempt every 10 seconds, so retrying ends after about 100
                // seconds.
                if (counter % 600 == 0) {
                    isInited = SteamAPI.Init();
                    counter = 0;
                    retries++;
                    if (isInited) {
                        achievementController.Init();
                        leaderBoard.Init();
                    }
                }
            }
        }
    }
}
