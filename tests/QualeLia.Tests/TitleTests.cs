/*
 * Checks the title hub through the shared test game: the splash that leads to it, its four world
 * doors and how saved progress unlocks them, the camera snapping to the cat and holding on a
 * door's stars, and the save coming back after a write and reload. The door tests walk the cat
 * left until a door reports it was stepped on, then press W.
 */
using System.Linq;
using GalnoLio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nez;
using Xunit;

namespace QualeLia.Tests
{
    public class TitleTests
    {
        /// <summary>
        /// Single throws unless exactly one door has this world number, so a hub with a missing or
        /// repeated door fails here.
        /// </summary>
        static MapDoor Door(int world) => Core.Scene.FindComponentsOfType<MapDoor>().Single(d => d.World == world);

        [Fact]
        public void TheSplashFadesToTheTitleHub()
        {
            TestGame.Enter(() => new SplashScene());

            Assert.True(TestGame.StepUntil(() => Core.Scene is TitleScene, 600));
            Assert.Equal(4, Core.Scene.FindComponentsOfType<MapDoor>().Count);
        }

        [Fact]
        public void UpOnAnUnlockedWorldDoorOpensLevelSelectAndOnALockedOneDoesNot()
        {
            TestGame.EnterTitle(maxCompleteWorld: 1);
            var controllers = Core.GetGlobalManager<ControllerService>();
            // ControlCount stands for an opened level selection: W on an unlocked door raises it
            // by one.
            var before = controllers.ControlCount;

            TestGame.Hold(Keys.Left);
            Assert.True(TestGame.StepUntil(() => Door(2).PlayerSteped, 900));
            TestGame.Press(Keys.W);
            // With maxCompleteWorld 1, door 2 is locked, so W there must add no control.
            Assert.Equal(before, controllers.ControlCount);

            TestGame.Hold(Keys.Left);
            Assert.True(TestGame.StepUntil(() => Door(1).PlayerSteped, 900));
            TestGame.Hold();
            TestGame.Press(Keys.W);
            Assert.Equal(before + 1, controllers.ControlCount);
        }

        [Fact]
        public void TheCameraSnapsToTheCatAndInLevelSelectHoldsOnTheDoorsStars()
        {
            TestGame.EnterTitle(maxCompleteWorld: 1);
            var follow = Core.Scene.Camera.Entity.GetComponent<CameraFollow>();
            var camera = Core.Scene.Camera.Position;
            follow.MapLockEnabled = false;           // the hub's room is one screen wide
            GameScene.Player.Entity.Position += new Vector2(80, 0);
            follow.SnapToTarget();
            // The snap moves the camera at once: with the cat 80 px further right, the camera must
            // move more than 40 px.
            Assert.True(Core.Scene.Camera.Position.X > camera.X + 40);
            GameScene.Player.Entity.Position -= new Vector2(80, 0);
            follow.MapLockEnabled = true;

            TestGame.Hold(Keys.Left);
            Assert.True(TestGame.StepUntil(() => Door(1).PlayerSteped, 900));
            TestGame.Hold();
            TestGame.Press(Keys.W);
            TestGame.Step(60);
            // Sixty frames after W, the camera must sit exactly on door 1's star background.
            Assert.Equal(Door(1).StarBg.Entity.Position, Core.Scene.Camera.Position);
        }

        [Fact]
        public void ASaveWithNoCompletedWorldStillUnlocksWorldOne()
        {
            TestGame.EnterTitle(maxCompleteWorld: 0);

            // Door 1 opens even with no world completed, while door 2 needs world 1 finished.
            Assert.True(Door(1).IsUnlock);
            Assert.False(Door(2).IsUnlock);
        }

        [Fact]
        public void TheSaveComesBackFromDataCenter()
        {
            TestGame.Start();
            var save = DataCenter.Instance.SaveGameData;
            save.MaxCompleteWorld = 3;
            save.World02Status = 5;
            save.EnemiesKilled = 42;
            DataCenter.Instance.Save();
            // This changes the value after Save, so the reload has to bring 3 back from storage.
            save.MaxCompleteWorld = 1;

            DataCenter.Instance.Load();

            var loaded = DataCenter.Instance.SaveGameData;
            Assert.Equal(3, loaded.MaxCompleteWorld);
            Assert.Equal(5, loaded.World02Status);
            Assert.Equal(42, loaded.EnemiesKilled);
        }
    }
}
