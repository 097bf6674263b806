/*
 * Runs the boss-rush stage: a run timer, a stack of respawn positions, and a leaderboard upload
 * when the player reaches the exit door. TimeCounter, DieTimes and spawnerStack are static, so
 * every instance sees the data from earlier attempts. OnStart resets that data only while DieTimes
 * is zero, and OnPlayerDead increments it, so a retry after dying keeps the elapsed time and spawn
 * points. Entering the door stops the timer and uploads the time in milliseconds. When the upload
 * ends, a rank popup is shown, and closing it fades back to the title scene.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.UI;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;
using QualeLia.UI;

namespace QualeLia
{
    public class BossModeLogic : LevelModeLogic
    {
        /// <summary>
        /// Instance flag that gates Update's accumulation; a new instance starts with it false.
        /// </summary>
        bool isTimeCounting;
        PauseUI pauseUi;

        public override int CurrentWorld => 0;
        public override int CurrentLevel => 0;
        public override bool IsBossStage => true;

        /// <summary>
        /// Elapsed run time in seconds, added to by Update from Time.DeltaTime only while
        /// isTimeCounting is true.
        /// </summary>
        public static float TimeCounter { get; set; }
        /// <summary>
        /// Number of deaths since StartBossRush; zero marks a fresh run for OnStart and
        /// StartTimeCount.
        /// </summary>
        public static int DieTimes = 0;
        public static int SpawnerCount => spawnerStack.Count;
        /// <summary>
        /// Last in, first out: GetSpawnerPos returns the most recently recorded position.
        /// </summary>
        static Stack<Vector2> spawnerStack = new Stack<Vector2>();

        public BossModeLogic(string mapPath) : base(mapPath)
        {

        }

        public static void StartBossRush()
        {
            // Zeroing this makes the next OnStart run ResetData instead of keeping the previous
            // attempt's data.
            BossModeLogic.DieTimes = 0;
        }

        public override void OnStart()
        {
            // On a retry after death, the timer and recorded spawn points are kept.
            if (DieTimes > 0)
                return;

            ResetData();
            SDKService SDKService = Core.GetGlobalManager<SDKService>();
            SDKService.LeaderBoard.RequestLeaderBoard("SpeedRun", () =>
            {
                
            });
        }

        public static void ClearSpawnerPos()
        {
            spawnerStack.Clear();
        }

        public static void RecordSpawnPos(Vector2 pos)
        {
            spawnerStack.Push(pos);
        }

        public static Vector2 GetSpawnerPos()
        {
            // With nothing recorded, the caller gets Vector2.Zero rather than an exception from
            // Peek.
            if (spawnerStack.Count <= 0)
                return Vector2.Zero;
            else
                return spawnerStack.Peek();
        }

        public void ClearTimeCount()
        {
            TimeCounter = 0;
        }

        public void StartTimeCount()
        {
            // After a death the timer resumes from its stored value instead of restarting at zero.
            if (DieTimes <= 0)
            {
                TimeCounter = 0;     
            }
            isTimeCounting = true;
        }

     

        public override void OnPlayerDead()
        {
            BossModeLogic.DieTimes += 1;
        }

        public void ContinueTimeCount()
        {
            isTimeCounting = true;
        }

        public void StopTimeCount()
        {
            isTimeCounting = false;
        }

        public override void Update()
        {
            if (isTimeCounting)
                TimeCounter += Time.DeltaTime;

            pauseUi?.Update();
        }

        public override void OnEnterDoor()
        {
            LevelScene scene = Core.Scene as LevelScene;
            if (scene != null)
            {
                CatHeroLevel.CheckAndUnlockAchievement(AchievementEnum.BossComplete);
                // Seconds are converted to whole milliseconds, floored; for example, 83.4567 s
                // uploads as 83456.
                int milliseconds = Mathf.FloorToInt(TimeCounter * 1000);
                SDKService SDKService = Core.GetGlobalManager<SDKService>();
                SDKService.LeaderBoard.UploadScore(milliseconds, OnUploadScoreEnd);
                StopTimeCount();
            }
        }

        void OnUploadScoreEnd()
        {
            // The popup's close callback stops the music and fades to a new title scene.
            var ctr = Core.Scene.FindComponentOfType<BossChallengeCtr>();
            ctr.ShowRankPopup(() =>
            {
                SoundUtils.StopSong();
                TitleScene scene = new TitleScene(ContentUtils.UrlFromLevel("title_scene.tmx"));
                BaseGameScene.EnterSceneFade(scene);
            });
        }

        void ShowResultPause()
        {
            Container cont = new Container();
            LevelScene scene = Core.Scene as LevelScene;
            scene.Canvas.Stage.AddElement(cont);
            pauseUi = PauseUI.Create(cont, false, true, true, false);
            pauseUi.CouldCancel = false;
            pauseUi.Open();
        }

        public override void OnMenuRestart()
        {
            // Clears time and spawns, then zeroes DieTimes so the next OnStart also takes the
            // fresh-run path.
            ResetData();
            StartBossRush();
        }

        void ResetData()
        {
            // Stops counting as well as zeroing the time, so Update adds nothing until
            // StartTimeCount or ContinueTimeCount.
            isTimeCounting = false;
            this.ClearTimeCount();
            ClearSpawnerPos();
        }
    }
}
