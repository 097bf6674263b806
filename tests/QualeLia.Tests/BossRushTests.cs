using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using GalnoLio;
using GalnoLio.Steam;
using Microsoft.Xna.Framework.Input;
using Nez;
using Nez.Tiled;
using Steamworks;
using Xunit;

namespace QualeLia.Tests
{
    public class BossRushTests
    {
        /// <summary>
        /// Width in pixels of each boss room: room i spans i * 320 to (i + 1) * 320, so room 2 runs
        /// from 640 to 960.
        /// </summary>
        const int Room = 320;

        /// <summary>
        /// The SDK service's board cast to the Steam type, through which the tests call Init,
        /// GetUserRank, GetUserScore and IsPlayer.
        /// </summary>
        static SteamLeaderBoard Board => (SteamLeaderBoard)Core.GetGlobalManager<SDKService>().LeaderBoard;

        /// <summary>Whether block area 1 of boss room i (its wall to the next room) still stands.</summary>
        static bool WallStands(int room) =>
            ((LevelScene)Core.Scene).Level.Map.GetLayer<TmxLayer>("Collision").GetTile(((room + 1) * Room - 24) / 8, 10) != null;

        /// <summary>Walks from the title hub's spawn to the boss door and goes in, as the player does.</summary>
        static void EnterTheBossRushFromTheTitle()
        {
            // The hub is entered with four worlds complete, so the boss door that the next line
            // looks up is expected to be there.
            TestGame.EnterTitle(maxCompleteWorld: 4);
            var door = Core.Scene.FindComponentOfType<BossDoor>();
            TestGame.Hold(Keys.Right);
            // Holding right walks the cat for up to 1800 frames until it stands on the door; the
            // empty Hold then lets go before W goes in.
            Assert.True(TestGame.StepUntil(() => door.PlayerSteped, 1800));
            TestGame.Hold();
            TestGame.Press(Keys.W);
            // Waits up to 900 frames for the boss challenge map, then gives the new level 150
            // frames before the test moves on.
            Assert.True(TestGame.StepUntil(() => Core.Scene is LevelScene l && l.MapPath.EndsWith("boss_challenge.tmx"), 900));
            TestGame.Step(150);
        }

        /// <summary>Runs a save and a Steam store of their own, in a fresh folder, for the test's length.</summary>
        sealed class FreshStores : IDisposable
        {
            /// <summary>
            /// The STEAM_STANDIN_DIR value from before the test, put back by Dispose so later tests
            /// see the old store folder.
            /// </summary>
            readonly string steam;

            public FreshStores(string user = null, string id = null)
            {
                TestGame.Start();
                steam = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR");
                // A GUID-named folder under the test folder gives each FreshStores an empty store,
                // so boards and achievements from earlier tests cannot leak in.
                Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Path.Combine(TestGame.Folder, "steam-" + Guid.NewGuid().ToString("N")));
                Use(user, id);
            }

            /// <summary>
            /// A null user or id removes that variable. SteamAPI.Init and Board.Init run after each
            /// switch so that later uploads go out as the new user.
            /// </summary>
            public void Use(string user, string id)
            {
                Environment.SetEnvironmentVariable("STEAM_STANDIN_USER", user);
                Environment.SetEnvironmentVariable("STEAM_STANDIN_ID", id);
                SteamAPI.Init();
                Board.Init();
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", steam);
                // Only the folder is restored; the user and id variables are cleared rather than
                // put back, leaving the default user for the next test.
                Use(null, null);
            }
        }

        [Fact]
        public void ABossRushRunEndsWithItsTimeUploadedAndRankedThenReturnsToTheTitle()
        {
            using var stores = new FreshStores();
            // Invincibility is on only for the walk through the hub; the finally turns it off even
            // when the walk fails, so it never carries into the fight or into other tests.
            GameConfig.IsInvincible = true;
            try
            {
                EnterTheBossRushFromTheTitle();
            }
            finally
            {
                GameConfig.IsInvincible = false;
            }

            // the start room's big coin opens the way
            Assert.True(TestGame.WalkTo(150));
            // J at x = 150 acts on the start room's big coin; within 120 frames the tile of room
            // 0's wall, column (320 - 24) / 8 = 37, must be gone.
            TestGame.Press(Keys.J);
            Assert.True(TestGame.StepUntil(() => !WallStands(0), 120));
            for (var room = 1; room <= 4; room++)
            {
                // For room 1 the target is 320 + 56 = 376, and the camera's room bounds must then
                // start at 320.
                Assert.True(TestGame.WalkTo(room * Room + 56)); // through the room trigger, onto the boss's trigger
                var bounds = RoomManager.Instance.CurrentBound;
                Assert.Equal(room * Room, bounds.Left);
                // The lambda captures this copy rather than the shared for-loop variable.
                // StrikeUntil's target is the first living, collidable CatHeroEnemy inside this
                // room's bounds, or null when none is up, and it stops once this room's wall is
                // down, with 200 as its limit.
                var current = room;
                // the boss and the waves it calls, until the boss's death takes the wall down
                Assert.True(TestGame.StrikeUntil(
                    () => Core.Scene.FindComponentsOfType<CatHeroEnemy>().FirstOrDefault(e => e.HP > 0
                        && e.Entity.GetComponent<Collider>().Enabled && bounds.Contains(e.Entity.Position.ToPoint()))?.Entity,
                    () => !WallStands(current), 200));
            }
            // The timer as it stands after the last boss; the time uploaded at the end must be at
            // least this, so the timer must not restart on the way out.
            var run = BossModeLogic.TimeCounter;
            // 5 * 320 + 212 = 1812 lies in the final room; the player going away marks the run's
            // end.
            Assert.True(TestGame.WalkTo(5 * Room + 212)); // the final room opens its door
            Assert.True(TestGame.StepUntil(() => GameScene.Player == null, 300));
            // The test waits up to 300 frames for the only entry on the fresh board to rank first.
            Assert.True(TestGame.StepUntil(() => Board.GetUserRank() == 1, 300));

            // The score is the run time in whole milliseconds, truncated: 83.4567 s would be
            // stored as 83456.
            Assert.Equal((int)(BossModeLogic.TimeCounter * 1000), Board.GetUserScore());
            Assert.True(BossModeLogic.TimeCounter >= run);
            Assert.True(Core.GetGlobalManager<SDKService>().AchievementController.IsAchievementUnlock(AchievementEnum.BossComplete));
            TestGame.Step(30);
            TestGame.Press(Keys.K); // the rank popup closes on B
            Assert.True(TestGame.StepUntil(() => Core.Scene is TitleScene, 600));
        }

        /// <summary>Uploads a time to the SpeedRun board as the stand-in's current user.</summary>
        static void Upload(int milliseconds)
        {
            var done = false;
            // The upload is chained in RequestLeaderBoard's callback, so it goes out only once the
            // board is found; a board never found leaves done false and fails after 10 frames.
            Board.RequestLeaderBoard("SpeedRun", () => Board.UploadScore(milliseconds, () => done = true));
            Assert.True(TestGame.StepUntil(() => done, 10));
        }

        [Fact]
        public void TheRankCheckPointOpensThePopupListingTheStoredEntriesBestFirst()
        {
            // Ana and Bo upload under their own ids, then null returns to the default user, whose
            // name the test expects to be the OS user name; the times go up out of order, 50000,
            // 70000, 60000.
            using var stores = new FreshStores("Ana", "1001");
            Upload(50000);
            stores.Use("Bo", "1002");
            Upload(70000);
            stores.Use(null, null);
            Upload(60000);

            var title = TestGame.EnterTitle(maxCompleteWorld: 1);
            var rankPoint = Core.Scene.FindComponentOfType<RankCheckPoint>();
            // The test stops 24 px left of the checkpoint and presses J there to open the popup.
            Assert.True(TestGame.WalkTo(rankPoint.Entity.Position.X - 24));
            TestGame.Press(Keys.J);
            // The popup and its rows are private fields, read by reflection; the row count is
            // polled because the rows fill in only as the download answers.
            var popup = (RankPopup)typeof(TitleScene).GetField("rankPopup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(title);
            var rows = (List<Nez.UI.Table>)typeof(RankPopup).GetField("rankList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);
            Assert.True(TestGame.StepUntil(() => rows.Count == 3, 30));

            // The data list is a private static field, hence the null target. SpeedRun ranks lower
            // times first, so 50000 ranks 1 and Bo's 70000 ranks 3, whatever the upload order.
            var entries = (List<LeaderBoardData>)typeof(RankPopup).GetField("leaderBoardDataList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Equal(new[] { 50000, 60000, 70000 }, entries.Select(e => e.Score));
            Assert.Equal(new[] { 1, 2, 3 }, entries.Select(e => e.Rank));
            Assert.Equal(new[] { "Ana", Environment.UserName, "Bo" }, entries.Select(e => e.Name));
            // entries[1] is the default user's 60000, the one IsPlayer must pick out.
            Assert.True(Board.IsPlayer(entries[1]));
            TestGame.Press(Keys.K);
        }

        [Fact]
        public void APlayerRankedTenthSeesTheFirstPageWithTheirOwnEntry()
        {
            using var stores = new FreshStores();
            // Nine rivals take 1000 to 9000 ms under ids 2001 to 2009, filling ranks 1 to 9.
            for (var i = 1; i <= 9; i++)
            {
                stores.Use("Rival" + i, (2000 + i).ToString());
                Upload(i * 1000);
            }
            stores.Use(null, null);
            // The player's 99000 is the slowest time, so it takes rank 10, the last row of a
            // ten-row first page.
            Upload(99000);

            var title = TestGame.EnterTitle(maxCompleteWorld: 1);
            Assert.True(TestGame.WalkTo(Core.Scene.FindComponentOfType<RankCheckPoint>().Entity.Position.X - 24));
            TestGame.Press(Keys.J);
            var popup = (RankPopup)typeof(TitleScene).GetField("rankPopup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(title);
            var rows = (List<Nez.UI.Table>)typeof(RankPopup).GetField("rankList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup);

            Assert.True(TestGame.StepUntil(() => rows.Count == 10, 30));
            Assert.Equal(10, Board.GetUserRank());
            TestGame.Press(Keys.K);
        }

        [Fact]
        public void DyingInABossRoomBringsTheCatBackThereWithTheRunsTimeKeptAndANewRunStartsAtNought()
        {
            // The rush is started in code and the map loaded directly, with neither FreshStores
            // nor the title hub.
            BossModeLogic.StartBossRush();
            TestGame.EnterLevel("Content/Level/boss_challenge.tmx");
            Assert.True(TestGame.WalkTo(150));
            TestGame.Press(Keys.J);
            Assert.True(TestGame.StepUntil(() => !WallStands(0), 120));
            Assert.True(TestGame.WalkTo(Room + 30)); // into the big cactus's room, which records a respawn point
            // Kept so that after the death the test can check that the timer ran on and that a new
            // scene was loaded.
            var before = BossModeLogic.TimeCounter;
            var first = Core.Scene;

            ((CatHeroPlayer)GameScene.Player).OnHit(Core.Scene.FindEntity("BossBigCactus"));
            // The hit from the big cactus is expected to kill the cat; the wait needs both a new
            // scene and a new player, within 900 frames.
            Assert.True(TestGame.StepUntil(() => Core.Scene != first && GameScene.Player != null, 900));
            TestGame.Step(150);

            Assert.Equal(1, BossModeLogic.DieTimes);
            // The cat comes back in room 1, x from 320 to 640, the point recorded on entry, not at
            // the start.
            Assert.InRange(GameScene.Player.Entity.Position.X, Room, 2 * Room);
            Assert.True(BossModeLogic.TimeCounter > before);

            // A second StartBossRush must restart the timer, allowing up to 1 s counted while the
            // level loads, and put the cat back in room 0.
            BossModeLogic.StartBossRush();
            TestGame.EnterLevel("Content/Level/boss_challenge.tmx");
            Assert.InRange(BossModeLogic.TimeCounter, 0f, 1f);
            Assert.InRange(GameScene.Player.Entity.Position.X, 0, Room);
        }

        [Fact]
        public void AnEmptyBoardRanksNoOneAndABoardNeverFoundTakesNoScore()
        {
            using var stores = new FreshStores();
            // A separate board, made and initialised here, so the shared board's state plays no
            // part.
            var board = new SteamLeaderBoard();
            board.Init();
            var found = false;
            // Find, then download inside the find's callback; found turns true only when the
            // download answers.
            board.RequestLeaderBoard("SpeedRun", () => board.DownloadScores(() => found = true));
            Assert.True(TestGame.StepUntil(() => found, 10));
            Assert.Empty(board.GetDataList(1, board.LeaderBoardCount));
            // With no entries the list is empty, and for a user with no entry the test expects
            // rank 101 and score 0.
            Assert.Equal(101, board.GetUserRank());
            Assert.Equal(0, board.GetUserScore());

            var missing = new SteamLeaderBoard();
            missing.Init();
            var called = false;
            missing.RequestLeaderBoard("NoSuchBoard", () => called = true);
            TestGame.Step(10);
            Assert.False(called);
            Assert.False(missing.UploadScore(1000));
        }

        [Fact]
        public void ADebugBoardDownloadsWithoutACallback()
        {
            var board = new SteamLeaderBoard();
            board.SetDebugMode(true);
            // In debug mode a null callback is accepted and the download reports success, with no
            // FreshStores made here.
            Assert.True(board.DownloadScores(null));
        }
    }
}
