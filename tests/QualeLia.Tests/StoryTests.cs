/*
 * Drives the story flow through the shared test game: the first-launch title, world 1's door, the
 * boss-stage exits and the skip rules of the story scenes. Each test first sets the save's
 * progress fields, then presses keys or calls OnEnterDoor, and steps frame by frame until the
 * expected story board or level is current. Tests that check a stored value call DataCenter.Load
 * first, so the assertion reads the reloaded save and not only the value changed in memory.
 */
using System.Linq;
using GalnoLio;
using GalnoLio.Utils;
using Microsoft.Xna.Framework.Input;
using Nez;
using Nez.Sprites;
using Xunit;

namespace QualeLia.Tests
{
    public class StoryTests
    {
        const string Level0101 = "Content/Level/01_01.tmx";

        /// <summary>
        /// This is true only while a StoryScene is current and its board is of type T; because the
        /// check uses "is", a subclass of T also matches.
        /// </summary>
        static bool InStory<T>() where T : StoryBoard => Core.Scene is StoryScene story && story.StoryBoard is T;

        /// <summary>
        /// It compares the full content path, so only the scene for map 01_01 matches, not any
        /// level.
        /// </summary>
        static bool InLevel0101() => Core.Scene is LevelScene level && level.MapPath == Level0101;

        /// <summary>Enters 01_01 and lets its logic act as if the map were world's boss stage.</summary>
        static LevelScene AtBossStageOf(int world)
        {
            // EnterLevel has already waited out the fade and the entrance, so the level can take
            // OnEnterDoor at once.
            var level = TestGame.EnterLevel(Level0101);
            // The D2 format pads the world number, so world 4 gives Content/Level/04_boss.tmx.
            level.LevelModeLogic = new StoryModeLogic($"Content/Level/{world:D2}_boss.tmx");
            return level;
        }

        [Fact]
        public void AFirstLaunchPlaysTheOpeningThenWorldOnesStoryThenLevel0101()
        {
            // A count of 0 is what makes this a first launch; the next test shows the title
            // reporting it as IsFirstEnter.
            TestGame.EnterTitle(maxCompleteWorld: 0, enterGameTimes: 0);

            TestGame.Press(Keys.J);

            Assert.True(TestGame.StepUntil(InStory<StoryBoardOpening>, 600));
            // Once the opening plays, the cat must lie inside the camera's bounds.
            Assert.True(Core.Scene.Camera.Bounds.Contains(Core.Scene.FindEntity("player").Position));
            Assert.True(TestGame.StepUntil(InStory<StoryBoardWorld01>, 1200));
            Assert.True(TestGame.StepUntil(InLevel0101, 1500));
            // These extra frames let the level's entrance finish before the next test takes over
            // the shared game.
            TestGame.Step(120);
        }

        [Fact]
        public void OnlyAFirstLaunchHasTheFishingCatThatCannotMoveAndItsPressFadesTheTitleInAndIsSaved()
        {
            var title = TestGame.EnterTitle(maxCompleteWorld: 0, enterGameTimes: 0);
            var cat = Core.Scene.FindEntity("player");
            var titleArt = Core.Scene.FindEntity("HomeTitle").GetComponent<SpriteAnimator>();
            var at = cat.Position;

            Assert.True(title.IsFirstEnter);
            // With no CatHeroPlayer, nothing reads input for the cat, which is why 30 frames of
            // holding Right leave its position unchanged.
            Assert.Null(Core.Scene.FindComponentOfType<CatHeroPlayer>());
            Assert.Equal("Fishing", cat.GetComponent<SpriteAnimator>().CurrentAnimationName);
            TestGame.Hold(Keys.Right);
            TestGame.Step(30);
            Assert.Equal(at, cat.Position);
            // The title art starts fully transparent and gains alpha only after the K press.
            Assert.Equal(0, titleArt.Color.A);

            TestGame.Press(Keys.K);
            TestGame.Step(30);

            Assert.True(titleArt.Color.A > 0);
            // Reloading shows the raised count was written to storage and not only raised in
            // memory.
            DataCenter.Instance.Load();
            Assert.Equal(1, DataCenter.Instance.SaveGameData.EnterGameTimes);
            Assert.True(TestGame.StepUntil(InStory<StoryBoardOpening>, 300));
            TestGame.Step(60);

            // On a later visit the count is 1, so this is no longer a first launch and the cat is
            // a playable CatHeroPlayer again.
            var later = TestGame.EnterTitle(maxCompleteWorld: 0, enterGameTimes: 1);
            Assert.False(later.IsFirstEnter);
            Assert.NotNull(Core.Scene.FindComponentOfType<CatHeroPlayer>());
        }

        [Fact]
        public void EnteringLevelOneAtWorldOnesDoorPlaysItsStoryThenTheLevel()
        {
            TestGame.EnterTitle(maxCompleteWorld: 1);
            var door = Core.Scene.FindComponentsOfType<MapDoor>().Single(d => d.World == 1);
            TestGame.Hold(Keys.Left);
            // PlayerSteped turns true once the walking cat is on world 1's door; Hold with no keys
            // then lets go of Left so the cat stops there.
            Assert.True(TestGame.StepUntil(() => door.PlayerSteped, 900));
            TestGame.Hold();

            // W opens the door's level selection, as TitleTests shows; K is the press that then
            // leads into world 1's story.
            TestGame.Press(Keys.W);
            TestGame.Press(Keys.K);

            Assert.True(TestGame.StepUntil(InStory<StoryBoardWorld01>, 300));
            Assert.True(TestGame.StepUntil(InLevel0101, 1500));
            TestGame.Step(120);
        }

        [Fact]
        public void FinishingWorldFoursBossPlaysTheEndingWhichReturnsToTheTitle()
        {
            var level = AtBossStageOf(4);
            var save = DataCenter.Instance.SaveGameData;
            // World 4 is already the highest completed, so finishing its boss must leave the count
            // at 4.
            save.MaxCompleteWorld = 4;

            level.OnEnterDoor();

            Assert.True(TestGame.StepUntil(InStory<StoryBoardEnding>, 300));
            Assert.True(TestGame.StepUntil(() => Core.Scene is TitleScene, 3000));
            Assert.Equal(4, save.MaxCompleteWorld);
            // The ending also unlocks the WeAreFriends achievement through the SDK service's
            // achievement controller.
            Assert.True(Core.GetGlobalManager<SDKService>().AchievementController.IsAchievementUnlock(AchievementEnum.WeAreFriends));
            TestGame.Step(60);
        }

        [Theory]
        [InlineData(1, typeof(StoryBoardWorld02))]
        [InlineData(2, typeof(StoryBoardWorld03))]
        [InlineData(3, typeof(StoryBoardWorld04))]
        public void AfterAWorldsBossTheNextWorldIsUnlockedAndSavedAndItsStoryPlays(int world, System.Type story)
        {
            var level = AtBossStageOf(world);
            // The save marks this world as the highest finished, so the boss exit must raise it by
            // one; for example world 1's boss gives 2, and StoryBoardWorld02 plays.
            DataCenter.Instance.SaveGameData.MaxCompleteWorld = world;

            level.OnEnterDoor();

            DataCenter.Instance.Load();
            Assert.Equal(world + 1, DataCenter.Instance.SaveGameData.MaxCompleteWorld);
            Assert.True(TestGame.StepUntil(() => Core.Scene is StoryScene scene && scene.StoryBoard.GetType() == story, 300));
            TestGame.Step(60);
        }

        [Fact]
        public void ReplayingAnEarlierWorldsBossKeepsTheLaterWorldsUnlocked()
        {
            var level = AtBossStageOf(1);
            // A later world is already unlocked, so finishing world 1's boss must not lower 3 to
            // 2, though world 2's story still plays.
            DataCenter.Instance.SaveGameData.MaxCompleteWorld = 3;

            level.OnEnterDoor();

            DataCenter.Instance.Load();
            Assert.Equal(3, DataCenter.Instance.SaveGameData.MaxCompleteWorld);
            Assert.True(TestGame.StepUntil(InStory<StoryBoardWorld02>, 300));
            TestGame.Step(60);
        }

        [Fact]
        public void AWorldStoryCanBeSkippedOnceItHasFadedInButTheEndingAndTheOpeningCannot()
        {
            TestGame.Start();
            BaseGameScene.EnterSceneFade(new StoryScene(new StoryBoardWorld01()));
            // CouldSkip turns true only after the fade-in, so the J press waits for it.
            Assert.True(TestGame.StepUntil(() => Core.Scene is StoryScene story && story.CouldSkip, 120));

            TestGame.Press(Keys.J);

            Assert.True(TestGame.StepUntil(InLevel0101, 150));
            TestGame.Step(120);

            // Each board gets its own StoryScene, and after J and 60 more frames that same scene
            // must still be current.
            foreach (var board in new StoryBoard[] { new StoryBoardEnding(), new StoryBoardOpening() })
            {
                var story = new StoryScene(board);
                BaseGameScene.EnterSceneFade(story);
                Assert.True(TestGame.StepUntil(() => Core.Scene == story, 120));
                TestGame.Step(60);

                TestGame.Press(Keys.J);
                TestGame.Step(60);

                Assert.Same(story, Core.Scene);
            }
            // The last story leaves its song playing, so it is stopped here and does not carry
            // into the next test.
            SoundUtils.StopSong();
        }
    }
}
