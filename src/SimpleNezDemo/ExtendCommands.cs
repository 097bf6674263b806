/*
 * Registers debug console commands through the Command attribute, each a static method that runs
 * when its name is entered. They act on whatever Core.Scene and global managers exist at that
 * moment: camera follow snapping and zoom, camera shake, a shock wave at the player, logging of
 * SDK, path and save details, toggling a named cactus actor, a test attack and move, resetting
 * saved progress, and leaderboard requests. Apart from the SDK check in LogInfos, lookups are used
 * without null checks. Each command therefore expects the current scene to hold the camera
 * components, entities and managers it reads.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.AI.BehaviorTrees;
using Nez.Console;
using GalnoLio;
using GalnoLio.Effect;

namespace SimpleNezDemo
{
    public static class ExtendCommands
    {
        [Command("camera_snap_off", "Set Camera Snap Off")]
        private static void CameraSnapOff()
        {
            // Turns off snapping on the CameraFollow attached to the scene camera's entity, and
            // camera_snap_on turns it back on.
            var cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
            cameraFollow.SnapOn = false;
        }

        [Command("camera_snap_on", "Set Camera Snap On")]
        private static void CameraSnapOn()
        {
            var cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
            cameraFollow.SnapOn = true;
        }

        [Command("camera_shake", "Set Camera Snap On")]
        private static void CameraShake()
        {
            var cameraShake = Core.Scene.Camera.GetComponent<CameraShake>();
            cameraShake.Shake(15, 0.9f);
        }

        [Command("camera_zoom_in", "Set Camera Zoom In")]
        private static void CameraZoomIn()
        {
            var cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
            // Sets the zoom that the follow component moves toward, and camera_zoom_out sets it
            // back to 0.
            cameraFollow.TargetZoom = 0.2f;
        }

        [Command("camera_zoom_out", "Set Camera Zoom Out")]
        private static void CameraZoomOut()
        {
            var cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
            cameraFollow.TargetZoom = 0.0f;
        }

        [Command("restart", "Restart Level")]
        private static void Restart()
        {
        }

        [Command("shock", "Show Shock Wave")]
        private static void ApplyShockWave()
        {
            var playerPosition = GameScene.Player.Transform.Position;

            // The as cast yields null when the active scene is not a LevelScene, so this command
            // expects a LevelScene that has a ShockWavePostProcessor.
            var scene = Core.Scene as QualeLia.LevelScene;
            var shockWave = scene.GetPostProcessor<ShockWavePostProcessor>();
            // The wave is placed in screen coordinates, so the player's world position is first
            // converted through the camera.
            var screenPosition = scene.Camera.WorldToScreenPoint(playerPosition);
            shockWave.ApplyWave(screenPosition, 0.5f);
        }

        [Command("log_infos", "Show some Infos")]
        private static void LogInfos()
        {
            var debugConsole = DebugConsole.Instance;
            var sdk = Core.GetGlobalManager<SDKService>();
            // Initialized is static, and it is logged only when an SDKService manager is
            // registered.
            if (sdk != null)
            {
                debugConsole.Log("SteamInit: " + SDKService.Initialized.ToString());
            }
            debugConsole.Log("Save Path: " + QualeLia.DataCenter.SavePath);
            debugConsole.Log("Log Path: " + GalnoLio.Utils.Logger.LogPath);

            var saveData = QualeLia.DataCenter.Instance.SaveGameData;
            debugConsole.Log("Enter Times: " + saveData.EnterGameTimes.ToString());
            debugConsole.Log("MaxCompleteWorld " + saveData.MaxCompleteWorld.ToString());
            debugConsole.Log("World Status ");
            debugConsole.Log("World01: " + saveData.World01Status.ToString());
            debugConsole.Log("World02: " + saveData.World02Status.ToString());
            debugConsole.Log("World03: " + saveData.World03Status.ToString());
            debugConsole.Log("World04: " + saveData.World04Status.ToString());
        }

        [Command("enable_cactus", "Enable Cactus")]
        private static void EnableCactus()
        {
            // Finds the cactus by entity name. disable_cactus does the same and sets Enabled to
            // false.
            var entity = Core.Scene.FindEntity("StaticCactus");
            var actor = entity.GetComponent<Actor>();
            actor.Enabled = true;
        }

        [Command("disable_cactus", "Enable Cactus")]
        private static void DisableCactus()
        {
            var entity = Core.Scene.FindEntity("StaticCactus");
            var actor = entity.GetComponent<Actor>();
            actor.Enabled = false;
        }

        [Command("test_move", "Test Move")]
        private static void TestMove()
        {
            var catHero = GameScene.Player as QualeLia.CatHeroPlayer;
            catHero.TryCreateAtkBox(0.4f);
            // Every StaticCactus in the scene gets the same FreezeTime. Only the one on the entity
            // named StaticCactus is then moved by -8 on x.
            var cactus = Core.Scene.FindComponentsOfType<QualeLia.StaticCactus>();
            foreach (var cac in cactus)
            {
                cac.FreezeTime = 0.025f;
            }

            var entity = Core.Scene.FindEntity("StaticCactus");
            var staticCactus = entity.GetComponent<QualeLia.StaticCactus>();
            staticCactus.TryMoveX(-8);
        }

        [Command("reset_save", "Reset Save Data")]
        private static void ResetSave()
        {
            // Only these seven fields are zeroed, and anything else in SaveGameData keeps its
            // value. Save then writes the result.
            var save = QualeLia.DataCenter.Instance.SaveGameData;
            save.EnterGameTimes = 0;
            save.MaxCompleteWorld = 0;
            save.World01Status = 0;
            save.World02Status = 0;
            save.World03Status = 0;
            save.World04Status = 0;
            save.ArrowsSlashed = 0;
            QualeLia.DataCenter.Instance.Save();
        }

        [Command("find_leadboard", "Find Lead Board")]
        private static void FindLeadBoard()
        {
            var sdk = Core.GetGlobalManager<SDKService>();
            // Requests the SpeedRun board and passes DownLoadScore as the callback, so the
            // download and logging follow the request.
            sdk.LeaderBoard.RequestLeaderBoard("SpeedRun", DownLoadScore);
        }

        [Command("upload_score", "Upload Score")]
        private static void UploadScore()
        {
            var sdk = Core.GetGlobalManager<SDKService>();
            // Uploads a fixed score of 9600000 / 4, which is 2400000 with no remainder.
            sdk.LeaderBoard.UploadScore(9600000 / 4);
        }

        [Command("download_score", "Download Score")]
        private static void DownLoadScore()
        {
            var consoleCtr = DebugConsole.Instance;
            var sdkService = Core.GetGlobalManager<SDKService>();
            sdkService.LeaderBoard.DownloadScores(() =>
            {
                var leaderBoard = sdkService.LeaderBoard;
                // Runs inside the download callback, passing 1 and LeaderBoardCount to
                // GetDataList, then logs each entry as rank and score separated by a space.
                var board = leaderBoard.GetDataList(1, leaderBoard.LeaderBoardCount);
                consoleCtr.Log("DownLoad Scores!");
                foreach (var data in board)
                {
                    consoleCtr.Log(data.Rank.ToString() + " " + data.Score.ToString());
                }
            });
        }
    }
}
