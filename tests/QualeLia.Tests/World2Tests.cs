/*
 * Plays World 2 maps end to end through TestGame: a test enters a map, moves the cat by setting
 * its position or holding keys, presses J to swing, steps frames and then asserts on scene
 * components, Collision-layer tiles, the save data and the music queue. The helpers look up
 * Core.Scene and GameScene.Player on every call, so they see whichever level is current, including
 * one reloaded after a restart. Place relies on RoomManager's current bound and walks through a
 * room trigger when the target lies past it. The boss tests start from EnterTheBossArena, which
 * returns only once the boss has opened fire. Save checks call DataCenter.Load first, so a passing
 * value must have been written out, not just set in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalnoLio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Nez;
using Nez.Sprites;
using Nez.Tiled;
using Xunit;

namespace QualeLia.Tests
{
    public class World2Tests
    {
        /// <summary>
        /// Cast again on every access, so after a level restart it is the new player; WalkRightTo's
        /// stop condition allows for it being null.
        /// </summary>
        static CatHeroPlayer Cat => (CatHeroPlayer)GameScene.Player;
        /// <summary>
        /// Both finders search only the current scene; a test that waits with One&lt;T&gt;() !=
        /// null relies on One returning null when nothing matches.
        /// </summary>
        static T One<T>() where T : Component => Core.Scene.FindComponentOfType<T>();
        static List<T> All<T>() where T : Component => Core.Scene.FindComponentsOfType<T>();
        /// <summary>
        /// Assumes the component's entity carries a SpriteAnimator.
        /// </summary>
        static string Anim(Component c) => c.Entity.GetComponent<SpriteAnimator>().CurrentAnimationName;
        /// <summary>
        /// Arguments are tile coordinates, not pixels; any tile in the "Collision" layer counts as
        /// solid.
        /// </summary>
        static bool Solid(int column, int row) =>
            ((LevelScene)Core.Scene).Level.Map.GetLayer<TmxLayer>("Collision").GetTile(column, row) != null;

        /// <summary>Puts the cat on the floor at x facing that way; a room further right is reached through its trigger.</summary>
        static void Place(float x, int facing = 1)
        {
            // Example: with room.Right at 320 and x = 400, the cat starts at 296, walks to 336
            // through the trigger and waits 30 frames for the new room.
            var room = RoomManager.Instance.CurrentBound;
            if (x >= room.Right)
            {
                Cat.Entity.Position = new Vector2(room.Right - 24, 144);
                WalkRightTo(room.Right + 16);
                TestGame.Step(30);
            }
            Cat.Entity.Position = new Vector2(x, 144);
            // Holding a direction for a single frame only turns the cat; the two idle frames that
            // follow let it settle before the caller acts.
            TestGame.Hold(facing > 0 ? Keys.Right : Keys.Left);
            TestGame.Step();
            TestGame.Hold();
            TestGame.Step(2);
        }

        /// <summary>
        /// The default 20-frame wait lets the swing run its course; callers pass 1 when they must
        /// watch the frames straight after the blow.
        /// </summary>
        static void Swing(int wait = 20)
        {
            TestGame.Press(Keys.J);
            TestGame.Step(wait);
        }

        static void WalkRightTo(float x)
        {
            TestGame.Hold(Keys.Right);
            // The 600-frame cap is not asserted here, so a walk that gets blocked surfaces only in
            // the caller's later checks.
            TestGame.StepUntil(() => Cat == null || Cat.Entity.Position.X >= x, 600);
            TestGame.Hold();
            TestGame.Step();
        }

        /// <summary>Enters 02_boss and walks into trigger 1: block area 1 drops the cat into the arena, the boss appears to its song.</summary>
        static BossBigCactus EnterTheBossArena()
        {
            TestGame.EnterLevel("Content/Level/02_boss.tmx");
            var boss = One<BossBigCactus>();
            TestGame.Hold(Keys.Right);
            // The tile at column 11, row 8 going empty marks the cat's drop into the arena.
            Assert.True(TestGame.StepUntil(() => !Solid(11, 8), 300));
            TestGame.Hold();
            Assert.True(TestGame.StepUntil(() => Anim(boss) == "Fire", 300)); // it attacks on appearing
            Assert.Contains("boss02", MediaPlayer.Queue.ActiveSong.Name);
            // Keeps the opening attack from killing the cat before the caller acts.
            Cat.StartInvince(60);
            return boss;
        }

        [Fact]
        public void AWorldTwoLevelRunsItsControllerAndItsDoorLeadsToTheNextMapWithTheBigCoinSaved()
        {
            TestGame.EnterLevel("Content/Level/02_01.tmx");
            Assert.NotNull(One<Level0201>());
            // Cleared first, so the 1 read back at the end can only come from this run.
            DataCenter.Instance.SaveGameData.World02Status = 0;

            Place(280);
            WalkRightTo(384);
            Swing();
            WalkRightTo(428);
            Swing();
            // The swings at 384 and 428 have to land before the door will open.
            Assert.True(TestGame.StepUntil(() => One<Door>().CouldEnter, 120));
            TestGame.Hold(Keys.Right);
            Assert.True(TestGame.StepUntil(() => Core.Scene is LevelScene l && l.MapPath == "Content/Level/02_02.tmx", 900));
            TestGame.Hold();
            TestGame.Step(150); // the circle opens

            // Reloading from storage proves the status was saved, not only set in memory.
            DataCenter.Instance.Load();
            Assert.Equal(1, DataCenter.Instance.SaveGameData.World02Status);
        }

        [Fact]
        public void BeatingTheBigCactusCompletesWorldTwoAndStartsTheWorldThreeStory()
        {
            var boss = EnterTheBossArena();
            // Starting at 2 means a later 3 can only come from beating this boss.
            DataCenter.Instance.SaveGameData.MaxCompleteWorld = 2;
            boss.SetHp(1);
            // Standing 21 px left of the boss's collider puts it within the swing's reach.
            Place(boss.Physics.Collider.Bounds.Left - 21);
            Swing(1);
            Assert.True(TestGame.StepUntil(() => Anim(boss) == "DeadIntro", 30));
            Assert.True(TestGame.StepUntil(() => Anim(boss) == "DeadOut", 600));
            // The door stays shut through the death animation and opens only afterwards.
            Assert.False(One<Door>().CouldEnter);
            Assert.True(TestGame.StepUntil(() => One<Door>().CouldEnter, 600));

            TestGame.Hold(Keys.Left);
            Assert.True(TestGame.StepUntil(() => DataCenter.Instance.SaveGameData.MaxCompleteWorld == 3, 600));
            DataCenter.Instance.Load();
            Assert.Equal(3, DataCenter.Instance.SaveGameData.MaxCompleteWorld);
            // The exception filter accepts only a wrapped content-load failure for story03.tmx;
            // any other exception still fails the test.
            try
            {
                TestGame.StepUntil(() => Core.Scene is StoryScene, 300);
            }
            catch (TargetInvocationException e) when (e.InnerException is ContentLoadException && e.InnerException.Message.Contains("story03.tmx"))
            {
                // without the story maps the story scene is entered but cannot load its map
            }
            // Whichever way the stepping ended, the scene must already be the story scene carrying
            // the world-three board.
            Assert.IsType<StoryBoardWorld03>(Assert.IsType<StoryScene>(Core.Scene).StoryBoard);
            TestGame.Hold();
            TestGame.EnterTitle(1);
            TestGame.Step(60);
        }

        [Fact]
        public void TheBigCactusGoesToStageTwoAtNineHpAndStageThreeAtThree()
        {
            var boss = EnterTheBossArena();
            var ctr = One<BossStageBigCactusCtr>();
            Assert.Equal(1, ctr.CurrentStage);
            // Each pair is the HP set before one hit and the stage expected after it: 11 falls to
            // 10 and stays in stage 1, 10 to 9 moves to stage 2, 5 to 4 stays in 2, 4 to 3 moves
            // to stage 3, and 2 to 1 stays in 3.
            foreach (var (hp, stage) in new[] { (11, 1), (10, 2), (5, 2), (4, 3), (2, 3) })
            {
                boss.SetHp(hp);
                Place(boss.Physics.Collider.Bounds.Left - 21);
                // Place runs again every round because the boss may have moved; the 50-frame wait
                // lets the hit land and the stage update.
                Swing(50);
                Assert.Equal(hp - 1, boss.HP);
                Assert.Equal(stage, ctr.CurrentStage);
            }
        }

        [Theory]
        [InlineData("02_01", 70, 12)]
        [InlineData("02_02", 66, 8)]
        [InlineData("02_04", 110, 12)]
        [InlineData("02_05", -1, -1)]
        [InlineData("02_06", -1, -1)]
        public void TheBigCoinRevealsWhatTheLevelHidesAndOpensBlockAreaOne(string map, int blockColumn, int blockRow)
        {
            // Column and row -1 mean the map has no block to check.
            TestGame.EnterLevel($"Content/Level/{map}.tmx");
            Cat.StartInvince(30);
            // The hidden objects are snapshotted before the coin is struck, so the wait below
            // follows exactly those objects.
            var enemies = All<CatHeroEnemy>().Where(e => e.IsHide).ToList();
            var spawners = All<Spawner>().Where(s => s.IsHide).ToList();
            var items = All<CatHeroItem>().Where(i => i.IsHide).ToList();
            Assert.NotEmpty(enemies);
            Assert.All(enemies, e => Assert.False(e.Physics.Enabled));
            if (blockColumn >= 0)
                Assert.True(Solid(blockColumn, blockRow));

            Place(One<BigCoin>().Entity.Position.X - 20);
            Swing();

            // Revealed means every hidden enemy has physics on, every hidden spawner has stopped
            // hiding and every hidden item's animator is running.
            Assert.True(TestGame.StepUntil(() => enemies.All(e => e.Physics.Enabled) && spawners.All(s => !s.IsHide)
                && items.All(i => i.Entity.GetComponent<SpriteAnimator>().Enabled), 300));
            // When blockColumn is -1 the && short-circuits and the assertion passes without
            // reading a tile.
            Assert.False(blockColumn >= 0 && Solid(blockColumn, blockRow));
        }

        [Fact]
        public void TheCheckPointOpensBlockTwoAndMechanicalTriggerOneShowsOnlyCactusOne()
        {
            TestGame.EnterLevel("Content/Level/02_02.tmx");
            Place(300);
            WalkRightTo(428);
            Swing();
            // The check point at 428 clears block two at (72, 8) while block one at (66, 8) stays
            // solid.
            Assert.True(TestGame.StepUntil(() => !Solid(72, 8), 120));
            Assert.True(Solid(66, 8));

            TestGame.EnterLevel("Content/Level/02_06.tmx");
            // Looked up by its map id before walking, so the wait follows that one cactus.
            var cactusOne = Enemy.FindById<Cactus>(1);
            WalkRightTo(158);
            Assert.True(TestGame.StepUntil(() => cactusOne.Physics.Enabled, 120));
            Assert.False(One<StaticCactus>().Physics.Enabled);
        }

        [Fact]
        public void KillingCactusOneOpensTheWallAndTheCheckPointCallsALiteBigGhost()
        {
            TestGame.EnterLevel("Content/Level/02_03.tmx");
            // Only this cactus's death may clear the wall tile at (36, 5).
            var cactusOne = Enemy.FindById<Cactus>(1);
            Assert.True(Solid(36, 5));
            Place(cactusOne.Entity.Position.X - 24);
            Swing();
            Assert.True(TestGame.StepUntil(() => cactusOne.Entity.IsDestroyed, 120));
            Assert.False(Solid(36, 5));

            WalkRightTo(428);
            Swing();
            Assert.True(TestGame.StepUntil(() => One<BossBigGhost>() != null, 600));
            Assert.Equal(3, One<BossBigGhost>().HP);
            // The ghost must appear within 16 px of (584, 88).
            Assert.True(Vector2.Distance(new Vector2(584, 88), One<BossBigGhost>().Entity.Position) < 16);
        }

        [Fact]
        public void ACactusSpikeStruckBackFliesHomeAndKillsItsCactus()
        {
            TestGame.EnterLevel("Content/Level/02_01.tmx");
            // Hidden cacti are skipped because they would not fire yet.
            var cactus = All<TinyCactus>().First(c => !c.IsHide);
            Place(cactus.Entity.Position.X - 48);
            Assert.True(TestGame.StepUntil(() => One<TinyCactusBullet>() != null, 400));
            var spike = One<TinyCactusBullet>();
            // -1 here means the spike travels left, toward the cat.
            Assert.Equal(-1, spike.Facing);
            // The swing is timed for when the spike is less than 34 px ahead of the cat.
            Assert.True(TestGame.StepUntil(() => spike.Entity.Position.X - Cat.Entity.Position.X < 34, 60));
            Swing(1);
            // A struck spike turns to facing 1 and flies back at its cactus.
            Assert.True(TestGame.StepUntil(() => spike.Facing == 1, 30));
            Assert.True(TestGame.StepUntil(() => cactus.Entity.IsDestroyed, 120));
            Assert.NotNull(Cat);
            Assert.Empty(All<TinyCactusBullet>());
        }

        [Fact]
        public void TheKingCactusFiresThreeSpikesAnAttackAndTheTallCactusRisesAndSinks()
        {
            TestGame.EnterLevel("Content/Level/02_04.tmx");
            var king = All<KingCactus>().First(k => !k.IsHide);
            var tall = One<TallCactus>().Physics.Collider;
            Assert.False(One<TallCactus>().CouldBeHited);
            // Standing 40 px right of the king and facing left puts the cat in its line of fire.
            Place(king.Entity.Position.X + 40, -1);
            var spikes = new HashSet<KingCactusBullet>();
            // Over 300 frames the set gathers every distinct spike, while low and high track the
            // range of the tall cactus's collider height.
            float low = float.MaxValue, high = 0;
            for (var i = 0; i < 300; i++)
            {
                TestGame.Step();
                spikes.UnionWith(All<KingCactusBullet>());
                low = Math.Min(low, tall.Bounds.Height);
                high = Math.Max(high, tall.Bounds.Height);
            }
            Assert.Equal(3, spikes.Count);
            Assert.All(spikes, s => Assert.Equal(-1, s.Facing));
            Assert.Equal(8, low, 0.5); // 16 px high, less the 8 px kept off the floor
            Assert.Equal(40, high, 0.5);
            // Its bottom stays at 160 throughout, so the cactus rises and sinks from the top.
            Assert.Equal(160, tall.Bounds.Bottom, 0.5);
        }

        [Fact]
        public void ArrowsComeEverySpawnDuringTheSpawnersWayAndASlashedArrowIsCountedInTheSave()
        {
            TestGame.EnterLevel("Content/Level/02_02.tmx");
            var spawner = All<ArrowSpawner>().Single(s => !s.IsHide);
            Place(188);
            var arrows = All<Arrow>().ToList(); // only arrows born from here on count
            var born = new List<int>();
            // Step runs in the loop's increment, so the first check comes before any frame; born
            // records the frame count at which each new arrow appears. Example: arrows first seen
            // at i = 10 and i = 130 give a gap of 120.
            for (var i = 0; i < 300 && born.Count < 2; i++, TestGame.Step())
                foreach (var fresh in All<Arrow>().Except(arrows).ToList())
                {
                    arrows.Add(fresh);
                    born.Add(i);
                }
            Assert.InRange(born[1] - born[0], 118, 122); // SpawnDuring 2 s
            var arrow = arrows.Last();
            // Once the arrow is below y 116 its X must still match the spawner's.
            Assert.True(TestGame.StepUntil(() => arrow.Entity.Position.Y > 116, 120));
            Assert.Equal(spawner.Entity.Position.X, arrow.Entity.Position.X); // straight down, as Dir says
            // Read before the swing, so the reloaded count can be compared against it plus one.
            var slashed = DataCenter.Instance.SaveGameData.ArrowsSlashed;
            Swing(1);
            Assert.True(TestGame.StepUntil(() => arrow.Entity.IsDestroyed, 30));
            DataCenter.Instance.Load();
            Assert.Equal(slashed + 1, DataCenter.Instance.SaveGameData.ArrowsSlashed);
        }

        [Fact]
        public void TheLaserShinesOnlyAtACatFacingItAndAGemsBlockPaysACoinAHitAndTenOnBreaking()
        {
            var scene = TestGame.EnterLevel("Content/Level/02_05.tmx");
            var laser = One<Laser>();
            Place(120);
            // At 120 the cat is out of the laser's reach; at 200 facing right it lights the laser,
            // and turning left at 200 puts it out again.
            Assert.False(laser.Physics.Enabled);
            Place(200);
            Assert.True(laser.Physics.Enabled);
            Assert.Equal(161, laser.Physics.Collider.Bounds.Bottom, 0.5); // down to the floor
            Place(200, -1);
            Assert.False(laser.Physics.Enabled);
            TestGame.Hold(Keys.Right);
            // Walking right into the beam kills the cat; 150 frames then cover the restart before
            // the gems block is looked up in the new scene.
            Assert.True(TestGame.StepUntil(() => Core.Scene != scene, 600)); // it kills: the level restarts
            TestGame.Hold();
            TestGame.Step(150);

            var block = One<GemsBlock>();
            Cat.StartInvince(30);
            Place(block.Entity.Position.X - 26);
            var coins = new HashSet<ActiveCoin>();
            // Each press is followed by 30 frames of collecting distinct coins: hits one to five
            // pay one coin each, totals 1 to 5, and the sixth breaks the block for ten more, 15 in
            // all.
            for (var hit = 1; hit <= 6; hit++)
            {
                TestGame.Press(Keys.J);
                for (var i = 0; i < 30; i++, TestGame.Step())
                    coins.UnionWith(All<ActiveCoin>());
                Assert.Equal(hit < 6 ? hit : 15, coins.Count);
            }
            Assert.False(block.Physics.Enabled);

            // A second spawner placed near the top of the map; its beam must still end at the
            // floor, bottom 161.
            Core.Scene.CreateEntity("LaserSpawner", new Vector2(184, 16)).AddComponent(new LaserSpawner());
            TestGame.Step();
            var high = All<Laser>().Single(l => l.Entity.Position.Y == 16); // far more floor below than sky above
            Assert.Equal(161, high.Physics.Collider.Bounds.Bottom, 0.5);
        }

        /// <summary>
        /// Enters the map built where the culture writes 2,5 for 2.5, after the edit has given its
        /// objects fractional values (in the scene's own copy of the map).
        /// </summary>
        static void EnterUnderGermanCulture(string map, Action<List<TmxObject>> edit)
        {
            // The map's objects are edited before the scene is entered, so entering it reads the
            // new fractional strings, and the whole entry runs under the comma-decimal culture.
            TestGame.Start();
            var scene = new LevelScene($"Content/Level/{map}.tmx");
            edit(scene.Content.LoadTiledMap(scene.MapPath).GetObjectGroup("Objects").Objects);
            TestGame.UnderCommaDecimalCulture(() => TestGame.Enter(() => scene));
        }

        [Fact]
        public void FractionalMapTimesReadTheSameWhereTheCultureWritesACommaForThePoint()
        {
            EnterUnderGermanCulture("02_04", objects =>
            {
                foreach (var trigger in objects.Where(o => o.Name == "RoomTrigger"))
                    trigger.Properties["LerpTime"] = "0.5";
                var cactus = objects.Single(o => o.Name == "TallCactus").Properties;
                cactus["During"] = "2.5";
                cactus["Delay"] = "9.5";
            });
            // Each value written with a point has to parse to the same float under that culture.
            Assert.All(All<RoomTrigger>(), t => Assert.Equal(0.5f, t.LerpTime));
            Assert.Equal((2.5f, 9.5f), (One<TallCactus>().During, One<TallCactus>().Delay));

            EnterUnderGermanCulture("02_02", objects =>
            {
                var arrows = objects.First(o => o.Name == "ArrowSpawner").Properties;
                arrows["SpawnDuring"] = "1.5";
                arrows["Delay"] = "2.5";
            });
            var spawner = All<ArrowSpawner>().Single(s => !s.IsHide);
            Assert.Equal(2.5f, spawner.Delay);
            // About 240 frames at the 120-frames-per-2-seconds pace seen above, within the
            // 300-frame limit.
            Assert.True(TestGame.StepUntil(() => spawner.Delay == 0, 300)); // its first arrow, after 1.5 + 2.5 s
        }
    }
}
