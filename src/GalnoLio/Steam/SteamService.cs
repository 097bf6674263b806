using Steamworks;
using GalnoLio.Utils;

namespace GalnoLio.Steam
{
    public class SteamService : SDKService
    {
        private int counter = 0;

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

        /// <summary>
        /// Callbacks are pumped only after a successful init, and result handlers run inside this
        /// call.
        /// </summary>
        public override void Update() {
            if (isInited) {
                SteamAPI.RunCallbacks();
            }
            else {
                // The counter stops at 10, so counter % 600 is never 0 and the retry init is never
                // reached.
                if (counter >= 10) {
                    return;
                }

                counter++;

                if (counter % 600 == 0) {
                    isInited = SteamAPI.Init();
                    counter = 0;
                }
            }
        }
    }
}
