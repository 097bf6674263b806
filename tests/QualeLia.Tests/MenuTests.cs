using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GalnoLio;
using GalnoLio.Steam;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nez;
using Xunit;

namespace QualeLia.Tests
{
    /// <summary>The pause menu, achievements, window keys, screenshots and the crash log.</summary>
    public class MenuTests
    {
        const string Map = "Content/Level/01_01.tmx";

        static ControllerService Controllers => Core.GetGlobalManager<ControllerService>();

        static AchievementController Achievements => Core.GetGlobalManager<SDKService>().AchievementController;

        static string SteamStore => Path.Combine(TestGame.Folder, "steam", "steam-standin.json");

        /// <summary>A press, then long enough for the buttons' 0.2 s press buffer to run out.</summary>
        static void Tap(params Keys[] keys)
        {
            TestGame.Press(keys);
            // Fifteen frames are waited after each press so that a later Tap is read as a new
            // press.
            TestGame.Step(15);
        }

        /// <summary>True when the store file is written by the action.</summary>
        static bool Stores(Action action)
        {
            // The file's write time is first set back to a fixed old time, so any write by the
            // action moves it; a file the action creates also gives true, and a file still missing
            // gives false.
            var old = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            if (File.Exists(SteamStore))
                File.SetLastWriteTimeUtc(SteamStore, old);
            action();
            return File.Exists(SteamStore) && File.GetLastWriteTimeUtc(SteamStore) != old;
        }

        [Fact]
        public void PauseThenRestartReloadsTheLevelAndTheMapItemGoesBackToTheTitle()
        {
            var level = TestGame.EnterLevel(Map);
            // The count before pausing; each menu must give back any control it adds once it
            // closes.
            var controls = Controllers.ControlCount;

            // Enter pauses with TimeScale 0 and K resumes with TimeScale 1.
            Tap(Keys.Enter);
            Assert.Equal(0f, Time.TimeScale);
            Tap(Keys.K);
            Assert.Equal(1f, Time.TimeScale);
            Assert.Equal(controls, Controllers.ControlCount);

            // One S moves to restart and K picks it, which must load a new LevelScene of the same
            // map within 600 frames.
            Tap(Keys.Enter);
            Tap(Keys.S);
            Tap(Keys.K);
            Assert.Equal(1f, Time.TimeScale);
            Assert.True(TestGame.StepUntil(() => Core.Scene is LevelScene next && next != level && next.MapPath == Map, 600));

            TestGame.Step(120);
            // Two S presses reach the map item, which goes back to the title.
            Tap(Keys.Enter);
            Tap(Keys.S);
            Tap(Keys.S);
            Tap(Keys.K);
            Assert.True(TestGame.StepUntil(() => Core.Scene is TitleScene, 600));
            TestGame.Step(60);
        }

        [Fact]
        public void ThePausePressThatOpensTheMenuDoesNotCloseItButTheNextOneDoes()
        {
            var level = TestGame.EnterLevel(Map);
            // The pause UI is a private field of LevelScene, read by reflection to count its close
            // events.
            var menu = (QualeLia.UI.PauseUI)typeof(LevelScene).GetField("pauseUi", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(level);
            var closes = 0;
            menu.OnCloseEvent += () => closes++;

            // The Enter that opens the menu must not also close it; the second Enter closes it
            // exactly once and lets time run again.
            Tap(Keys.Enter);
            Assert.True(menu.IsOpening);
            Assert.Equal(0, closes);
            Tap(Keys.Enter);
            Assert.False(menu.IsOpening);
            Assert.Equal(1, closes);
            Assert.Equal(1f, Time.TimeScale);
        }

        [Fact]
        public void TheTitlePausesButNotWhileLevelSelectOrTheRankPopupIsOpen()
        {
            TestGame.EnterTitle(maxCompleteWorld: 1);
            var controls = Controllers.ControlCount;
            // The title hub pauses like a level, and closing the pause gives its control back.
            Tap(Keys.Enter);
            Assert.Equal(0f, Time.TimeScale);
            Tap(Keys.K);
            Assert.Equal(controls, Controllers.ControlCount);

            // Walking left onto world 1's door and pressing W opens level select, which adds one
            // control.
            var door = Core.Scene.FindComponentsOfType<MapDoor>().Single(d => d.World == 1);
            TestGame.Hold(Keys.Left);
            Assert.True(TestGame.StepUntil(() => door.PlayerSteped, 900));
            TestGame.Hold();
            Tap(Keys.W);
            Assert.Equal(controls + 1, Controllers.ControlCount);
            // Enter while level select is open must neither pause nor change the control count.
            Tap(Keys.Enter);
            Assert.Equal(1f, Time.TimeScale);
            Assert.Equal(controls + 1, Controllers.ControlCount);

            TestGame.EnterTitle(maxCompleteWorld: 1);
            controls = Controllers.ControlCount;
            var rank = Core.Scene.FindEntity("RankCheckPoint");
            TestGame.Hold(Keys.Right);
            // After a fresh title, the cat walks right for up to 1200 frames until it is within 24
            // px of the rank checkpoint.
            Assert.True(TestGame.StepUntil(() => rank.Position.X - GameScene.Player.Entity.Position.X < 24, 1200));
            TestGame.Hold();
            Tap(Keys.J);
            // J opens the rank popup, adding a control; Enter must then not pause either.
            Assert.Equal(controls + 1, Controllers.ControlCount);
            Tap(Keys.Enter);
            Assert.Equal(1f, Time.TimeScale);
            Assert.Equal(controls + 1, Controllers.ControlCount);
        }

        [Fact]
        public void CompletingAWorldUnlocksItsAchievementOnceAndItStaysUnlockedInANewRun()
        {
            // Achievements and world 1's status are cleared so that the unlock happens in this
            // test.
            Achievements.ClearAchievements();
            DataCenter.Instance.SaveGameData.World01Status = 0;
            var level = TestGame.EnterLevel(Map);
            // World 1's boss stage: its logic, played on 01_01 (the boss map is not in this branch).
            level.LevelModeLogic = new StoryModeLogic("Content/Level/01_boss.tmx");

            // The first completion unlocks WorldOne and writes the store; the second finds it
            // already unlocked and writes nothing, so it unlocks once.
            Assert.True(Stores(() => level.Level.CompleteLevel(level.CurrentWorld, level.CurrentLevel)));
            Assert.True(Achievements.IsAchievementUnlock(AchievementEnum.WorldOne));
            Assert.False(Achievements.IsAchievementUnlock(AchievementEnum.WorldTwo));
            Assert.False(Stores(() => level.Level.CompleteLevel(level.CurrentWorld, level.CurrentLevel)));

            // A new SteamService stands for the next run: after Init it must read WorldOne back
            // from the store, with WorldTwo still locked.
            var nextRun = new SteamService();
            nextRun.Init();
            Assert.True(nextRun.AchievementController.IsAchievementUnlock(AchievementEnum.WorldOne));
            Assert.False(nextRun.AchievementController.IsAchievementUnlock(AchievementEnum.WorldTwo));
        }

        [Fact]
        public void TheTenthKillIsSavedAndUnlocksTheHunterAchievement()
        {
            Achievements.ClearAchievements();
            // Nine kills are saved so the slime becomes the tenth.
            DataCenter.Instance.SaveGameData.EnemiesKilled = 9;
            TestGame.EnterLevel(Map);
            var slime = Core.Scene.FindEntity("Slime");
            TestGame.Hold(Keys.Right);
            // Holding right until the slime is less than 24 px ahead of the cat.
            Assert.True(TestGame.StepUntil(() => slime.Position.X - GameScene.Player.Entity.Position.X < 24, 600));
            TestGame.Hold();

            Assert.True(Stores(() =>
            {
                // J strikes the slime and 45 frames let the kill count; the block as a whole must
                // write the store.
                Tap(Keys.J);
                TestGame.Step(45);
            }));
            // Loading the save again checks that the tenth kill was saved, not only counted.
            DataCenter.Instance.Load();
            Assert.Equal(10, DataCenter.Instance.SaveGameData.EnemiesKilled);
            Assert.True(Achievements.IsAchievementUnlock(AchievementEnum.MonsterHunter));
            // Ten kills unlock MonsterHunter but must leave MonsterMaster locked.
            Assert.False(Achievements.IsAchievementUnlock(AchievementEnum.MonsterMaster));
        }

        [Fact]
        public void AltEnterLeavesFullScreenWithoutPausingAndAScaleKeyResizesTheWindow()
        {
            TestGame.EnterLevel(Map);
            var device = Core.GraphicsDevice;
            var controls = Controllers.ControlCount;
            // Levels start in full screen in these tests.
            Assert.True(Screen.IsFullscreen);

            // Alt+Enter leaves full screen without pausing or adding controls, and the back buffer
            // becomes 320 pixels times the current window scale.
            Tap(Keys.LeftAlt, Keys.Enter);
            Assert.False(Screen.IsFullscreen);
            Assert.Equal(1f, Time.TimeScale);
            Assert.Equal(controls, Controllers.ControlCount);
            Assert.Equal(320 * BaseGameScene.CurrentWindowScale, device.PresentationParameters.BackBufferWidth);

            // D3 sets scale 3: 320 x 180 times 3 gives 960 x 540, for both the back buffer and
            // Screen.
            Tap(Keys.D3);
            Assert.Equal(new Point(960, 540), new Point(device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight));
            Assert.Equal(new Point(960, 540), new Point(Screen.Width, Screen.Height));

            // A second Alt+Enter goes back to full screen at the display mode's width.
            Tap(Keys.LeftAlt, Keys.Enter);
            Assert.True(Screen.IsFullscreen);
            Assert.Equal(device.DisplayMode.Width, device.PresentationParameters.BackBufferWidth);
        }

        [Fact]
        public void TheScreenshotKeyWritesTheFrameOnlyOutsideRelease()
        {
            TestGame.EnterLevel(Map);
            // In release, C writes no PNG to the working directory.
            var before = Directory.GetFiles(".", "*.png");
            Tap(Keys.C);
            Assert.Equal(before, Directory.GetFiles(".", "*.png"));

            // Release is off for one frame with C held, then on again; the empty Hold lets C go.
            GameConfig.IsRelease = false;
            TestGame.Hold(Keys.C);
            TestGame.Step();
            TestGame.Hold();
            GameConfig.IsRelease = true;

            // Exactly one new PNG must appear; it is loaded and deleted before the checks so a
            // failing assert leaves no file behind. The frame must be 320 x 180 and hold at least
            // one pixel of exactly (255, 140, 0).
            var shot = Directory.GetFiles(".", "*.png").Except(before).Single();
            var texture = Texture2D.FromFile(Core.GraphicsDevice, shot);
            File.Delete(shot);
            var pixels = new Color[texture.Width * texture.Height];
            texture.GetData(pixels);
            Assert.Equal(new Point(320, 180), new Point(texture.Width, texture.Height));
            Assert.Contains(new Color(255, 140, 0), pixels);
        }

        [Fact]
        public void ATimedPauseEndsWithItsCallbackAtASlightSlowdownAndWhenResumedEarly()
        {
            TestGame.EnterLevel(Map);
            var time = Core.GetGlobalManager<TimeService>();
            var ends = 0;
            // A 0.1 s pause with 0.8 as its second argument must call back once within 12 frames
            // and leave TimeScale at 1.
            time.PauseTime(0.1f, 0.8f, () => ends++);
            TestGame.Step(12);
            Assert.Equal(1, ends);
            Assert.Equal(1f, Time.TimeScale);

            // A 1 s pause ended early by Resume must still run its callback within 70 frames.
            time.PauseTime(1f, 0.2f, () => ends++);
            time.Resume();
            TestGame.Step(70);
            Assert.Equal(2, ends);
        }

        [Fact]
        public void TheCrashHandlerWritesTheExceptionToTheLog()
        {
            TestGame.Start();
            // The exception is thrown and caught so it carries a stack trace naming this test
            // method, which the log is checked for; the GUID keeps the message unique to this run.
            Exception crash;
            try
            {
                throw new InvalidOperationException("crash " + Guid.NewGuid());
            }
            catch (Exception e)
            {
                crash = e;
            }

            // The private static handler on QualeLia.GameEntry is called by reflection with the
            // arguments the runtime would pass, IsTerminating set to true.
            var handler = typeof(GameConfig).Assembly.GetType("QualeLia.GameEntry")
                .GetMethod("GlobalUnhandledExceptionHandler", BindingFlags.NonPublic | BindingFlags.Static);
            handler.Invoke(null, new object[] { AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(crash, true) });

            // The log under the storage folder must hold the message followed by a newline, and
            // this test's name from the stack trace.
            var log = File.ReadAllText(Path.Combine(TestGame.Folder, "storage", "log.txt"));
            Assert.Contains(crash.Message + "\n", log);
            Assert.Contains(nameof(TheCrashHandlerWritesTheExceptionToTheLog), log);
        }
    }
}
