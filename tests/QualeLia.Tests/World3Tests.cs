/*
 * Plays World 3 maps through TestGame: a test enters a level, moves the hero by setting its
 * position or walking, presses J to attack and K to jump, steps frames and asserts on
 * Collision-layer tiles, scene components and the save data. The helpers read Core.Scene and
 * GameScene.Player on every call, so they follow each level change. EnterRoomPast starts the hero
 * 20 px before a room trigger and walks it 24 px past; Attack turns the hero, swings and waits 8
 * frames for the blow. Boss tests that end in a story scene step through it with StepIntoStory,
 * which swallows the wrapped content-load failure while the scene loads its map.
 */
using System;
using System.Linq;
using System.Reflection;
using GalnoLio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Nez;
using Nez.Tiled;
using Xunit;

namespace QualeLia.Tests
{
    /// <summary>World 3 played on its maps: bees, crumbling floors, barrels, the big bee.</summary>
    public class World3Tests
    {
        static Entity Hero => GameScene.Player.Entity;
        static T One<T>() where T : class => Core.Scene.FindComponentOfType<T>();
        static LevelScene Level(string map) => TestGame.EnterLevel("Content/Level/" + map);
        /// <summary>
        /// Arguments are tile coordinates; any tile in the "Collision" layer counts as solid.
        /// </summary>
        static bool Solid(int x, int y) => ((LevelScene)Core.Scene).Level.Map.GetLayer<TmxLayer>("Collision").GetTile(x, y) != null;
        /// <summary>
        /// Qualified with GalnoLio because this helper's own name hides the Trigger type.
        /// </summary>
        static MechanicalTrigger Trigger(int id) => GalnoLio.Trigger.FindById<MechanicalTrigger>(id);

        /// <summary>
        /// Fails the test at once if the walk does not arrive.
        /// </summary>
        static void WalkTo(float x) => Assert.True(TestGame.WalkTo(x));

        /// <summary>Puts the cat just before a room trigger and walks it through into the next room.</summary>
        static void EnterRoomPast(float triggerX, float y = 144)
        {
            // Example: triggerX 320 puts the hero at 300 and walks it to 344.
            Hero.Position = new Vector2(triggerX - 20, y);
            WalkTo(triggerX + 24);
        }

        static void Face(Keys way)
        {
            // A single held frame only turns the hero without moving it far.
            TestGame.Hold(way);
            TestGame.Step();
            TestGame.Hold();
        }

        /// <summary>Turns the cat and swings; the blow lands a few frames into the swing.</summary>
        static void Attack(Keys way)
        {
            Face(way);
            TestGame.Press(Keys.J);
            TestGame.Step(8);
        }

        [Fact]
        public void AWorldThreeLevelLoadsWithItsControllerAndItsDoorLeadsToTheNextMapWithTheBigCoinSaved()
        {
            TestGame.Start();
            // Reset after Start, so the 1 asserted at the end comes from this run.
            DataCenter.Instance.SaveGameData.World03Status = 0;
            Level("03_01.tmx");
            Assert.NotNull(One<Level0301>());

            // Trigger 1 crumbles the bridge behind the cat as it crosses.
            EnterRoomPast(320);
            WalkTo(547);
            // Walking to 547 has already crumbled the bridge tile at (45, 20).
            Assert.False(Solid(45, 20));
            Attack(Keys.Right);
            // The swing must unlock the big coin straight away.
            Assert.True(One<BigCoin>().IsUnlock);
            EnterRoomPast(640);
            WalkTo(832);
            Attack(Keys.Right);
            var door = One<Door>();
            Assert.True(TestGame.StepUntil(() => door.CouldEnter, 300));
            TestGame.Hold(Keys.Right);
            // Matched on the path's ending because only the file name is known here.
            Assert.True(TestGame.StepUntil(() => Core.Scene is LevelScene l && l.MapPath.EndsWith("03_02.tmx"), 600));
            TestGame.Hold();
            TestGame.Step(120);
            // Read from memory here; unlike other tests, nothing is reloaded first.
            Assert.Equal(1, DataCenter.Instance.SaveGameData.World03Status);
        }

        [Fact]
        public void BeatingTheBigBeeAndItsMadRebirthCompletesTheWorldAndStartsTheWorldFourStory()
        {
            TestGame.Start();
            DataCenter.Instance.SaveGameData.MaxCompleteWorld = 3;
            Level("03_boss.tmx");
            var bee = One<BossBigBee>();
            // The bee stays still until the hero walks in at 100.
            Assert.False(bee.Animator.IsRunning);
            WalkTo(100);
            Assert.True(TestGame.StepUntil(() => bee.Animator.CurrentAnimationName == "Idle" && bee.Transform.Position.Y >= 112, 300));
            Assert.Equal(12, bee.HP);

            // One jump-attack from below finishes it off; its corpse then falls.
            bee.SetHp(1);
            WalkTo(bee.Transform.Position.X - 34);
            Face(Keys.Right);
            // K held for four frames builds the jump; the press of K with J then attacks from
            // below.
            TestGame.Hold(Keys.K);
            TestGame.Step(4);
            TestGame.Press(Keys.K, Keys.J);
            // Trigger 2 stays off until the first bee is dead, so it becoming enabled marks that
            // death.
            var reborn = Trigger(2);
            Assert.False(reborn.Enabled);
            Assert.True(TestGame.StepUntil(() => reborn.Enabled, 900));
            Assert.True(bee.Entity == null || bee.Entity.IsDestroyed);

            // On the way back to the door trigger 2 wakes the mad bee: one hit point, dashing left.
            WalkTo(120);
            var mad = One<BossBigBee>();
            // The bee found now is the reborn one, checked for phase Two.
            Assert.Equal(BossBigBee.Phase.Two, mad.CurrentPhase);
            Assert.False(One<Door>().CouldEnter);
            Face(Keys.Right);
            // Waits for the dashing bee to come within 58 px, then swings once; a single hit must
            // bring HP to 0.
            Assert.True(TestGame.StepUntil(() => mad.Transform.Position.X - Hero.Position.X < 58, 600));
            TestGame.Press(Keys.J);
            Assert.True(TestGame.StepUntil(() => mad.HP == 0, 30));
            Assert.True(TestGame.StepUntil(() => One<Door>().CouldEnter, 900));
            TestGame.Hold(Keys.Left);
            StepIntoStory();
            TestGame.Hold();
            DataCenter.Instance.Load();
            // Reloaded from storage, so 4 shows the completion was saved.
            Assert.Equal(4, DataCenter.Instance.SaveGameData.MaxCompleteWorld);
            Assert.IsType<StoryBoardWorld04>(Assert.IsType<StoryScene>(Core.Scene).StoryBoard);
        }

        /// <summary>
        /// Steps through the fade into the story scene. Its map (story04.tmx) is the story maps' job: in a
        /// checkout without it the scene is switched to, then throws while loading the map.
        /// </summary>
        static void StepIntoStory()
        {
            // Runs all 300 frames regardless; the filter catches only a wrapped
            // ContentLoadException, so any other failure still stops the test.
            for (var i = 0; i < 300; i++)
            {
                try { TestGame.Step(); }
                catch (TargetInvocationException e) when (e.InnerException is ContentLoadException) { }
            }
        }

        [Fact]
        public void InLevelFourTriggersCrumbleTheirAreasBringOutTheLiteCactusAndOpenTheWallOnlyAfterTheCheckPoint()
        {
            Level("03_04.tmx");
            EnterRoomPast(320);
            // Each trigger crumbles its bridge from the left, a column every ten frames.
            Hero.Position = new Vector2(360, 144);
            TestGame.Hold(Keys.Right);
            Assert.True(TestGame.StepUntil(() => Hero.Position.X > 362, 30));
            TestGame.Hold();
            // After 10 frames column 44 is gone and 45 stands; after 10 more, 45 is gone and 46
            // stands, one column per ten frames from the left.
            TestGame.Step(10);
            Assert.True(!Solid(44, 20) && Solid(45, 20));
            TestGame.Step(10);
            Assert.True(!Solid(45, 20) && Solid(46, 20));
            Hero.Position = new Vector2(466, 144);
            WalkTo(480);
            Assert.True(TestGame.StepUntil(() => !Solid(56, 20), 30));

            // Off the walkway onto trigger 4: the lite cactus comes out behind the cat, facing it.
            EnterRoomPast(640, 48);
            var cactus = One<BossBigCactus>();
            WalkTo(788);
            Assert.True(TestGame.StepUntil(() => cactus.Animator.CurrentAnimationName == "Appear", 120));
            Assert.Equal((1, 3), (cactus.Facing, cactus.HP));
            WalkTo(742);
            // At most six swings, stopping once HP reaches 0; each takes 36 frames in all and may
            // remove no more than one HP.
            for (var swings = 0; swings < 6 && cactus.HP > 0; swings++)
            {
                var hp = cactus.HP;
                Attack(Keys.Left);
                TestGame.Step(28);
                Assert.InRange(hp - cactus.HP, 0, 1);
            }
            Assert.Equal("DeadIntro", cactus.Animator.CurrentAnimationName);

            // Trigger 5 does nothing before the check point is hit, then crumbles wall 4 right to left.
            EnterRoomPast(960);
            // Reaching trigger 5 before the check point must leave both wall tiles solid after 30
            // frames.
            Hero.Position = new Vector2(1150, 144);
            WalkTo(1164);
            TestGame.Step(30);
            Assert.True(Solid(148, 10) && Solid(149, 10));
            // Going back to 1064 and striking to the right hits the check point.
            WalkTo(1064);
            Attack(Keys.Right);
            WalkTo(1164);
            // Column 149 clears first and then 148, while the tile at (148, 20) stays.
            Assert.True(TestGame.StepUntil(() => !Solid(149, 10), 30) && Solid(148, 10));
            Assert.True(TestGame.StepUntil(() => !Solid(148, 10), 30) && Solid(148, 20));
        }

        [Theory]
        [InlineData("03_02.tmx", 470, 48, false)]
        [InlineData("03_03.tmx", 382, 144, false)]
        [InlineData("03_05.tmx", 542, 144, true)]
        [InlineData("03_06.tmx", 502, 144, false)]
        public void TheBigCoinShowsWhatTheLevelHides(string map, float x, float y, bool opensBlockAreaOne)
        {
            Level(map);
            EnterRoomPast(320);
            // Collects every component that is a hidden enemy, item or spawner.
            var hidden = Core.Scene.FindComponentsOfType<Component>()
                .Where(c => c is CatHeroEnemy { IsHide: true } || c is CatHeroItem { IsHide: true } || c is Spawner { IsHide: true }).ToList();
            Assert.NotEmpty(hidden);
            // Whether the pillar tile at (104, 12) is solid before the coin is hit.
            var pillar = Solid(104, 12);
            Hero.Position = new Vector2(x, y);
            TestGame.Step(20);
            Attack(Keys.Right);
            // A component with no collider gives null, which is not false, so only colliders still
            // disabled and spawners still hidden hold the wait back.
            Assert.True(TestGame.StepUntil(() => hidden.All(c => c.Entity.GetComponent<Collider>()?.Enabled != false && !(c is Spawner { IsHide: true })), 120));
            // True only when the pillar was solid and is gone now.
            Assert.Equal(opensBlockAreaOne, pillar && !Solid(104, 12));
        }

        [Fact]
        public void BeesDropBeforeTheCatAndDashAlongTheirFacingATinyBeeDiesOnTheWallABombBeeSwattedLeavesABomb()
        {
            Level("03_01.tmx");
            var bee = One<TinyBee>();
            ((CatHeroPlayer)GameScene.Player).StartInvince(10);
            Hero.Position = new Vector2(190, 144);
            Assert.True(TestGame.StepUntil(() => bee.Animator.CurrentAnimationName == "Falling", 60));
            Assert.True(TestGame.StepUntil(() => bee.Animator.CurrentAnimationName == "Attack", 300));
            // The bee settles at y 152 before dashing.
            Assert.Equal(152, bee.Transform.Position.Y);
            var x = bee.Transform.Position.X;
            TestGame.Step(5);
            // More than 10 px left within five frames is the dash along its facing.
            Assert.True(bee.Transform.Position.X < x - 10);
            // A null entity means the bee has been removed, here by hitting the wall.
            Assert.True(TestGame.StepUntil(() => bee.Entity == null, 300));

            Level("03_02.tmx");
            var bombBee = One<BombBee>();
            WalkTo(181);
            Assert.True(TestGame.StepUntil(() => bombBee.Animator.CurrentAnimationName == "Attack", 300));
            Attack(Keys.Right);
            Assert.True(TestGame.StepUntil(() => bombBee.Entity == null, 60));
            // The swatted bomb bee leaves a NormalBomb behind.
            Assert.NotNull(One<NormalBomb>());
        }

        [Fact]
        public void TheBarrelTurnsInEighthsFromItsDegreeHoldsTheCatAndFiresItThroughBreakableTiles()
        {
            Level("03_03.tmx");
            EnterRoomPast(320);
            EnterRoomPast(640);
            var barrel = One<RotateBarrel>();
            var angles = new System.Collections.Generic.HashSet<float>();
            // Add runs every frame; the wait ends on the first repeated angle after eight distinct
            // ones, and its result is checked only through the next assertion.
            TestGame.StepUntil(() => !angles.Add(barrel.Angle) && angles.Count == 8, 200);
            // The expected angles are 90, 135 … 405, so the angle is not wrapped back to 45.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => 90f + 45 * i), angles.OrderBy(a => a));

            WalkTo(708);
            // The jump from 708 carries the hero into the barrel within 20 frames.
            TestGame.Press(Keys.K);
            TestGame.Step(20);
            var held = Hero.Position;
            TestGame.Step(20);
            // Across the next 20 frames the position does not change and the animator stays off.
            Assert.Equal(held, Hero.Position); // held in the air, hidden
            Assert.False(Hero.GetComponent<Nez.Sprites.SpriteAnimator>().Enabled);
            Assert.True(TestGame.StepUntil(() => barrel.Angle == 90, 200));
            // Fired only once the barrel points at 90.
            TestGame.Press(Keys.K);
            Assert.True(TestGame.StepUntil(() => Hero.Position.X > 750 && Hero.Position.Y == 144, 120));
            // The shot breaks (91, 16) and (92, 16) but leaves (91, 10) and (92, 19).
            Assert.False(Solid(91, 16) || Solid(92, 16));
            Assert.True(Solid(91, 10) && Solid(92, 19));
        }

        [Fact]
        public void ABreakingPlatformGivesWayUnderTheCatAndComesBackThreeSecondsAfter()
        {
            Level("03_02.tmx");
            EnterRoomPast(320);
            // Picks the platform placed at (408, 132), and the hero is set down on it.
            var platform = Core.Scene.FindComponentsOfType<JumpThru>().Single(j => j.Entity.Position == new Vector2(408, 132));
            Hero.Position = new Vector2(408, 112);
            var frames = 0;
            // ++frames counts every evaluation and is always true, so it only counts frames.
            Assert.True(TestGame.StepUntil(() => ++frames > 0 && !platform.Enabled, 120));
            // The platform must hold for more than 30 frames with the hero still on it at y 112.
            Assert.True(frames > 30 && Hero.Position.Y == 112);
            Assert.True(TestGame.StepUntil(() => ++frames > 0 && platform.Enabled, 400));
            Assert.Equal(144, Hero.Position.Y);
            // Between 180 and 240 frames in all, about three seconds, with the hero fallen to the
            // floor at 144.
            Assert.InRange(frames, 180, 240);
        }

        [Fact]
        public void TheBigBeeCyclesAttackTwoTinyBeesAndABombRun()
        {
            Level("03_boss.tmx");
            var bee = One<BossBigBee>();
            ((CatHeroPlayer)GameScene.Player).StartInvince(60);
            WalkTo(100);
            // The hero walks in to 100 to start the fight, then back to 40.
            WalkTo(40);
            Assert.True(TestGame.StepUntil(() => bee.Animator.CurrentAnimationName == "Attack" && Core.Scene.FindEntity("AttackBox") != null, 600));
            Assert.Contains("boss03", Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong.Name);
            var called = new System.Collections.Generic.HashSet<TinyBee>();
            // Gathers every distinct TinyBee seen until two have been called.
            Assert.True(TestGame.StepUntil(() => { called.UnionWith(Core.Scene.FindComponentsOfType<TinyBee>()); return called.Count == 2; }, 900));
            // The bomb run happens with the bee high, at y 48 or above.
            Assert.True(TestGame.StepUntil(() => One<NormalBomb>() != null && bee.Transform.Position.Y <= 48, 900));
            Assert.True(TestGame.StepUntil(() => bee.Animator.CurrentAnimationName == "AttackPre", 1500));
            Assert.Equal(2, called.Count);
            // Still exactly two bees and full HP show the cycle has run once without the hero
            // striking.
            Assert.Equal(12, bee.HP);
        }
    }
}
