/*
 * Plays world 1's maps through the shared test game, checking the circle a level opens from, enemy
 * and platform movement, each level's triggers and blocks, the mini boss, the ghost boss's stages,
 * and the exit that completes the world. The helpers all read the current scene. Solid counts
 * filled cells of the map's Collision layer, Strike hands a sword AttackBox straight to a target's
 * hit handlers, Blows waits until an enemy can be hurt before each strike, and WalkTo steers the
 * cat with held keys, jumping and swinging as needed. CircleScale reads private transition fields
 * by reflection to follow the circle mask.
 */
using System;
using System.Linq;
using System.Reflection;
using GalnoLio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Nez;
using Nez.Sprites;
using Nez.Tiled;
using Xunit;

namespace QualeLia.Tests
{
    public class World1Tests
    {
        /// <summary>
        /// A null player casts to null, so Cat.Entity throws once the cat is gone; any other player
        /// type makes the cast throw.
        /// </summary>
        static CatHeroPlayer Cat => (CatHeroPlayer)GameScene.Player;
        static string Anim => Cat.Entity.GetComponent<SpriteAnimator>().CurrentAnimationName;
        /// <summary>
        /// This returns the first match, so a test that uses it relies on the map having one of
        /// that type, or on the first being the one it wants.
        /// </summary>
        static T One<T>() where T : class => Core.Scene.FindComponentOfType<T>();
        static int Count<T>() where T : class => Core.Scene.FindComponentsOfType<T>().Count;

        static LevelScene Enter(string name)
        {
            // Keys still held from an earlier test are let go before the level is entered.
            TestGame.Hold();
            return TestGame.EnterLevel($"Content/Level/{name}.tmx");
        }

        /// <summary>Solid collision cells in columns c0..c1-1, rows r0..r1-1.</summary>
        static int Solid(int c0, int r0, int c1, int r1)
        {
            // Columns and rows are tile cells, and a null tile is an empty cell; for example,
            // columns 76 to 77 and rows 0 to 19 make 40 cells, so 40 means that strip is wholly
            // solid.
            var layer = ((LevelScene)Core.Scene).Level.Map.GetLayer<TmxLayer>("Collision");
            return Enumerable.Range(c0, c1 - c0).Sum(x => Enumerable.Range(r0, r1 - r0).Count(y => layer.GetTile(x, y) != null));
        }

        /// <summary>A blow of the cat's sword on the target, through the game's AttackBox.</summary>
        static void Strike(Component target)
        {
            // The sword entity is made at the target's position, and the cat's entity is passed to
            // its AttackBox.
            var sword = Core.Scene.CreateEntity("sword", target.Entity.Position);
            sword.AddComponent(new AttackBox(Cat.Entity, 1));
            // Each IHitabled on the target is called directly instead of waiting for a collision;
            // the sword is then destroyed so it does not stay in the scene.
            foreach (var hitable in target.Entity.GetComponents<IHitabled>())
                hitable.OnHit(sword);
            sword.Destroy();
        }

        /// <summary>Strikes the enemy each time it can be hurt again.</summary>
        static void Blows(Enemy enemy, int count)
        {
            for (var i = 0; i < count; i++)
            {
                // Before each blow the test waits, up to 900 frames, until the enemy is hurtable
                // and its physics is on, so each blow lands only when the enemy can take it.
                Assert.True(TestGame.StepUntil(() => enemy.HurtEnable && enemy.Physics.Enabled, 900));
                Strike(enemy);
            }
        }

        /// <summary>Walks as the player does: jumps what blocks the way, swings at enemies just ahead.</summary>
        static void WalkTo(float x)
        {
            // NaN never equals a position, so the first pass never counts as stuck.
            float last = float.NaN;
            var stuck = 0;
            // The loop stops after 1500 passes or as soon as there is no player, as after a death
            // or a door.
            for (var i = 0; i < 1500 && GameScene.Player != null; i++)
            {
                var p = Cat.Entity.Position;
                // A distance of 2 px or less counts as having arrived.
                if (Math.Abs(x - p.X) <= 2) break;
                var dir = Math.Sign(x - p.X);
                var key = dir > 0 ? Keys.Right : Keys.Left;
                // The cat swings only when it already faces the way it walks, at a live, active
                // enemy less than 30 px ahead and within 24 px vertically.
                if (Cat.Facing == dir && Core.Scene.FindComponentsOfType<CatHeroEnemy>().Any(e => e.HP > 0 && e.Physics.Enabled
                    && (e.Entity.Position.X - p.X) * dir is > 0 and < 30 && Math.Abs(e.Entity.Position.Y - p.Y) < 24))
                {
                    // J swings the sword, and the 8 extra frames let the swing play out before the
                    // next look.
                    TestGame.Press(Keys.J);
                    TestGame.Step(8);
                    continue;
                }
                // stuck counts the passes in a row in which x did not change.
                stuck = p.X == last ? stuck + 1 : 0;
                last = p.X;
                // After more than 3 stuck passes it adds K and holds for 18 frames, a jump over
                // whatever blocks the way; the modulo then turns 4 back into 0, so the next jump
                // needs four more stuck passes.
                TestGame.Hold(stuck > 3 ? new[] { key, Keys.K } : new[] { key });
                TestGame.Step(stuck > 3 ? 18 : 1);
                stuck %= 4;
            }
            // Keys are let go and one frame is stepped, so the caller starts from no input.
            TestGame.Hold();
            TestGame.Step();
        }

        /// <summary>The scale of the circle the running scene transition draws; null with none.</summary>
        static float? CircleScale()
        {
            const BindingFlags Field = BindingFlags.Instance | BindingFlags.NonPublic;
            // TestGame.Start() supplies the game instance and starts the game if it is not running
            // yet.
            var transition = typeof(Core).GetField("_sceneTransition", Field).GetValue(TestGame.Start());
            // When the transition keeps its mask in currentAsset, that mask is read; when the
            // field is missing or null, the transition itself is used.
            var mask = transition?.GetType().GetField("currentAsset", Field)?.GetValue(transition) ?? transition;
            // The result is null when no transition runs or when the mask has no _renderScale
            // field.
            return mask?.GetType().GetField("_renderScale", Field)?.GetValue(mask) as float?;
        }

        [Fact]
        public void ALevelOpensFromTheSmallCircleItHoldsWithoutShrinkingItFirst()
        {
            const string map = "Content/Level/01_01.tmx";
            TestGame.Start();
            // Each entry is a way into the same map, paired with the scale the circle is held at:
            // the game's fade-out-circle-in at 0.8, and a bare CircleMaskTransition at 3.
            foreach (var (start, held) in new (Action<Scene>, float)[] {
                (scene => BaseGameScene.EnterSceneFadeOutCircleIn(scene), 0.8f),
                (scene => Core.StartSceneTransition(new CircleMaskTransition(() => scene, Vector2.Zero, Core.Content.Load<Texture2D>("Effect/circle_mask"))), 3f) })
            {
                TestGame.Hold();
                TestGame.FinishTransition();
                var level = new LevelScene(map);
                start(level);
                // This waits until the level is current and the circle has reached at least the
                // held scale.
                Assert.True(TestGame.StepUntil(() => Core.Scene == level && CircleScale() >= held, 300));
                var smallest = held;
                // The smallest scale seen is tracked until the transition ends; it must equal the
                // held scale, which shows the circle never shrank before opening.
                while (CircleScale() is float scale)
                {
                    smallest = Math.Min(smallest, scale);
                    TestGame.Step();
                }
                Assert.Equal(held, smallest);
            }
        }

        [Fact]
        public void PatrolsTurnOnlyAtTheRoomEdgeTheyFaceAndAnOwnerlessAttackBoxStillKnocksBack()
        {
            Enter("01_01");
            var slime = One<Slime>();
            slime.Entity.Position = new Vector2(317, 153); // past the room's right bound (320), facing left
            slime.Facing = -1;
            TestGame.Step(60);
            // Facing left at the edge, the slime walks back into the room within 60 frames.
            Assert.True(slime.Entity.Position.X < 310);
            // This SimplePatrol is driven by one manual Update: facing right past the bound, the
            // slime turns left and its move direction becomes -1.
            var simple = new SimplePatrol(slime);
            slime.Entity.Position = new Vector2(317, 153);
            slime.Facing = 1;
            simple.Update();
            Assert.Equal(-1, slime.MoveDirX);
            Assert.Equal(-1, slime.Facing);

            // An AttackBox with a null owner must still put the slime into its Knock animation.
            var box = Core.Scene.CreateEntity("box", slime.Entity.Position);
            box.AddComponent(new AttackBox(null, 1));
            slime.OnHit(box);
            Assert.Equal("Knock", slime.Animator.CurrentAnimationName);
        }

        [Fact]
        public void PlatformsMoveByWhatTheyAreToldAndAChaseJumpFinishesOnce()
        {
            Enter("01_01");
            var platform = Core.Scene.CreateEntity("platform", new Vector2(100, 100));
            platform.AddComponent(new BoxCollider(32, 8));
            var jumpThru = platform.AddComponent(new JumpThru());
            // An 8 px box centred 10 px left of the cat's collider ends 6 px from the cat, so the
            // 4 px move below stops 2 px short.
            var wall = Core.Scene.CreateEntity("wall", new Vector2(Cat.Physics.Collider.Bounds.Left - 10, Cat.Physics.Collider.Bounds.Center.Y));
            wall.AddComponent(new BoxCollider(8, 8));
            var solid = wall.AddComponent(new Solid());
            TestGame.Step();
            // Twenty moves of 0.5 px from x 100 add up to exactly 110.
            for (var i = 0; i < 20; i++)
                jumpThru.Move(new Vector2(0.5f, 0));
            Assert.Equal(110, platform.Position.X);
            var cat = Cat.Entity.Position;
            solid.Move(new Vector2(4, 0));           // still 2 px short of the cat
            Assert.Equal(cat, Cat.Entity.Position);

            var slime = One<Slime>();
            // ends counts OnMoveEndEvent; the machine starts on this jump, and the event must fire
            // exactly once, even after the behaviour is changed.
            var jump = new ParabolaChasing(slime);
            var ends = 0;
            jump.OnMoveEndEvent += () => ends++;
            var machine = new BehaviorMachine(slime.Entity, jump);
            machine.AddBehavior(new IdleBehavior(slime));
            for (var i = 0; i < 180; i++)            // the jump takes about 2.8 s
            {
                TestGame.Step();
                // The machine is not run by the scene, so it is updated by hand after each step
                // with that frame's delta time.
                machine.Update(Time.DeltaTime);
            }
            Assert.True(jump.IsFinished);
            // Leaving a jump that has already finished must not fire its end event a second time.
            machine.ChangeBehavior<IdleBehavior>();
            Assert.Equal(1, ends);
        }

        /// <summary>Walks into mechanical trigger 1 of 01_boss and waits out the ghost's entrance.</summary>
        static BossBigGhost MeetTheGhost()
        {
            // Holding Right walks the cat into the trigger, and the child_ghost entity must appear
            // within 120 frames.
            TestGame.Hold(Keys.Right);
            Assert.True(TestGame.StepUntil(() => Core.Scene.FindEntity("child_ghost") != null, 120));
            TestGame.Hold();
            // The ghost counts as arrived only once it is found and both its physics and its
            // animator are on.
            Assert.True(TestGame.StepUntil(() => One<BossBigGhost>() is { } g && g.Physics?.Enabled == true && g.Animator.Enabled, 600));
            return One<BossBigGhost>();
        }

        [Fact]
        public void TheCatPlays0101ToItsDoorWhichLeadsTo0102WithTheBigCoinSaved()
        {
            TestGame.Start();
            var save = DataCenter.Instance.SaveGameData;
            // The status is set to 0 before the run, so reading 1 after the reload shows the
            // level's completion was written.
            save.World01Status = 0;
            Enter("01_01");
            Assert.NotNull(One<Level0101>());
            var kills = save.EnemiesKilled;
            WalkTo(668);                          // past a slime, a step and a goblin, to the big coin
            // Two enemies die on the way, so the kill counter must rise by exactly 2.
            Assert.Equal(kills + 2, save.EnemiesKilled);
            TestGame.Press(Keys.J);
            Assert.True(TestGame.StepUntil(() => One<BigCoin>().IsUnlock, 30));
            Assert.Equal(0, Solid(112, 12, 114, 20)); // Level0101: the big coin clears block area 1
            WalkTo(772);
            TestGame.Press(Keys.J);               // the check point sends its ball to the door
            Assert.True(TestGame.StepUntil(() => One<Door>().CouldEnter, 120));
            TestGame.Hold(Keys.Right);
            Assert.True(TestGame.StepUntil(() => Core.Scene is LevelScene l && l.MapPath == "Content/Level/01_02.tmx", 900));
            TestGame.Hold();
            TestGame.Step(120);                   // the way in
            DataCenter.Instance.Load();
            Assert.Equal(1, DataCenter.Instance.SaveGameData.World01Status);
        }

        [Fact]
        public void TouchingASlimeKillsTheCatAndTheLevelStartsAgainAtItsSpawner()
        {
            var first = Enter("01_01");
            TestGame.Hold(Keys.Right);            // into the slime, no sword
            Assert.True(TestGame.StepUntil(() => GameScene.Player == null, 600));
            TestGame.Hold();
            Assert.True(TestGame.StepUntil(() => Core.Scene is LevelScene l && l != first && GameScene.Player != null, 600));
            Assert.Equal("Content/Level/01_01.tmx", ((LevelScene)Core.Scene).MapPath);
            // The restart is a new LevelScene for the same map, with the cat back at x 32.
            Assert.Equal(32, Cat.Entity.Position.X);
            TestGame.Step(120);
        }

        [Fact]
        public void TheCatSlidesUnderLowCeilingsWallJumpsUpAChimneyAndBouncesOffASlime()
        {
            Enter("01_02");
            var coins = Count<Coin>();
            WalkTo(60);
            TestGame.Hold(Keys.Right, Keys.S, Keys.K);   // down and jump on the ground: a slide
            TestGame.Step(4);
            TestGame.Hold(Keys.Right, Keys.S);
            TestGame.Step(10);
            // Holding down without K keeps the cat in its Slide animation.
            Assert.Equal("Slide", Anim);
            TestGame.Hold(Keys.Right);
            TestGame.Step(30);
            Assert.True(Cat.Entity.Position.X > 144);    // out the far end of the 8 px tunnel
            // Three coins are picked up during the slide.
            Assert.Equal(coins - 3, Count<Coin>());
            WalkTo(448);                                 // under the chimney's left wall
            TestGame.Hold(Keys.Right, Keys.K);
            TestGame.Step(14);
            // For each side, the cat presses into the wall until WallClip shows, then jumps away
            // toward the other wall with K.
            foreach (var side in new[] { Keys.Right, Keys.Left })
            {
                TestGame.Hold(side);
                Assert.True(TestGame.StepUntil(() => Anim == "WallClip", 60));
                TestGame.Hold(side == Keys.Right ? Keys.Left : Keys.Right, Keys.K);
                TestGame.Step(8);
            }
            Assert.True(Cat.Entity.Position.Y < 60);      // no single jump reaches this high
            WalkTo(540);                                 // a down attack on a slime bounces the cat up
            var slime = Core.Scene.FindComponentsOfType<Slime>().First(s => s.Entity.Position.X > 488);
            // This waits for the slime to be about 20 px right of the cat.
            Assert.True(TestGame.StepUntil(() => Math.Abs(slime.Entity.Position.X - Cat.Entity.Position.X - 20) < 2, 600));
            // The cat jumps, then holds down and J in the air for a down attack.
            TestGame.Hold(Keys.Right, Keys.K);
            TestGame.Step(10);
            TestGame.Hold(Keys.S, Keys.J);
            Assert.True(TestGame.StepUntil(() => slime.HP == 0, 30));
            Assert.True(TestGame.StepUntil(() => Cat.Entity.Position.Y < 90, 60)); // above a jump's reach
            TestGame.Hold();
        }

        [Fact]
        public void In0103TriggerTwoTakesTheAnimObjectGoblinsThreeAndFourOpenBlockTwoAndTheHiddenAreaBreaks()
        {
            Enter("01_03");
            // The trigger's enter handler is called directly with the cat's collider, as if the
            // cat had walked in.
            var trigger = Trigger.FindById<MechanicalTrigger>(2);
            trigger.OnTriggerEnter(Cat.Physics.Collider, trigger.Entity.GetComponent<Collider>());
            TestGame.Step();
            Assert.Null(AnimObject.Find(1));
            Strike(Enemy.FindById<Goblin>(3));
            TestGame.Step(60);
            // After goblin 3 alone, the 2 by 20 strip is still wholly solid; it empties only after
            // goblin 4 is struck as well.
            Assert.Equal(40, Solid(76, 0, 78, 20));
            Strike(Enemy.FindById<Goblin>(4));
            Assert.True(TestGame.StepUntil(() => Solid(76, 0, 78, 20) == 0, 120));
            var coin = Core.Scene.FindComponentsOfType<Coin>().First(c => c.Entity.Position.X == 172).Entity.GetComponent<SpriteAnimator>();
            Assert.Equal(-5, coin.RenderLayer);          // behind the false block's tiles
            Strike(One<HiddenArea>());
            Assert.Equal(0, Solid(20, 16, 24, 20));
            // Breaking the hidden area clears its cells and moves the coin to render layer -20.
            Assert.Equal(-20, coin.RenderLayer);
        }

        [Fact]
        public void In0104TheAnimObjectStartsHiddenTheBigCoinShowsHiddenFoesAndTheCheckPointOpensBlockOne()
        {
            Enter("01_04");
            Assert.False(AnimObject.Find(1).Entity.GetComponent<SpriteAnimator>().Enabled);
            var goblin = One<Goblin>();
            // Single picks the one spawner that starts hidden; striking the big coin must reveal
            // it and wake the goblin.
            var spawner = Core.Scene.FindComponentsOfType<SmallGhostSpawner>().Single(s => s.IsHide);
            Assert.False(goblin.Animator.Enabled);
            Strike(One<BigCoin>());
            Assert.False(spawner.IsHide);
            Assert.True(TestGame.StepUntil(() => goblin.Animator.Enabled && goblin.Physics.Enabled, 120));
            Assert.Equal(40, Solid(108, 0, 110, 20));
            Strike(One<DoorCheckPoint>());
            Assert.True(TestGame.StepUntil(() => Solid(108, 0, 110, 20) == 0, 120));
        }

        [Fact]
        public void TheMiniBossBigDogOf0105ComesOutAtItsSpawnerAndFallsToTheThirdBlow()
        {
            Enter("01_05");
            var dog = One<BossBigDog>();
            Assert.Equal(528, dog.Entity.Position.X);
            Assert.Equal(160, dog.Physics.Collider.Bounds.Bottom); // on the floor
            Blows(dog, 2);
            TestGame.Step(60);
            // Two blows and a second of waiting must not destroy the dog; the third blow destroys
            // it within 120 frames.
            Assert.False(dog.Entity.IsDestroyed);
            Blows(dog, 1);
            Assert.True(TestGame.StepUntil(() => dog.Entity.IsDestroyed, 120));
        }

        [Fact]
        public void SimpleLevelIn0106SendsTheBigGhostAtOnceAndCallsItBackWithNoWaveToBeat()
        {
            Enter("01_06");
            var ghost = One<BossBigGhost>();
            Assert.InRange(ghost.Entity.Position.X, 500, 528); // out of BossSpawner, drifting to the cat
            Assert.Equal("Audio/Bgm/boss01.ogg", MediaPlayer.Queue.ActiveSong?.Name); // its first appearance ended
            var enemies = Count<CatHeroEnemy>();
            Blows(ghost, 3);
            // Three blows make the ghost hide, with its animator off; it comes back with its x
            // within 1 px of the cat's, and no enemies are added.
            Assert.True(TestGame.StepUntil(() => !ghost.Animator.Enabled, 600));
            Assert.True(TestGame.StepUntil(() => ghost.Animator.Enabled, 600));
            Assert.Equal(Cat.Entity.Position.X, ghost.Entity.Position.X, 1);
            Assert.Equal(enemies, Count<CatHeroEnemy>());
        }

        [Fact]
        public void TheGhostBossHidesEveryThreeBlowsAndComesBackOnceItsWaveIsBeaten()
        {
            Enter("01_boss");
            var boss = MeetTheGhost();
            // Nine HP means three stages of three blows each, so after the second stage's blows
            // the boss is left at 3.
            Assert.Equal(240, boss.Entity.Position.X, 0);  // at BossSpawner
            Assert.Equal(9, boss.HP);
            Assert.True(TestGame.StepUntil(() => MediaPlayer.Queue.ActiveSong?.Name == "Audio/Bgm/boss01.ogg", 120));
            Blows(boss, 3);                               // stage 2: four slimes; the hidden spawner shows
            Assert.True(TestGame.StepUntil(() => Count<Slime>() == 4, 600));
            TestGame.Step();
            Assert.False(boss.Animator.Enabled);
            Assert.False(One<SmallGhostSpawner>().IsHide);
            // Each enemy in the wave takes one strike, and the boss returns only once the wave is
            // beaten.
            foreach (var slime in Core.Scene.FindComponentsOfType<Slime>())
                Strike(slime);
            Assert.True(TestGame.StepUntil(() => boss.Animator.Enabled && boss.Physics.Enabled, 600));
            Assert.Equal(Cat.Entity.Position.X, boss.Entity.Position.X, 0); // back, above the cat
            Blows(boss, 3);                               // stage 3: two goblins
            Assert.True(TestGame.StepUntil(() => Count<Goblin>() == 2, 600));
            TestGame.Step();
            foreach (var goblin in Core.Scene.FindComponentsOfType<Goblin>())
                Strike(goblin);
            Assert.True(TestGame.StepUntil(() => boss.Animator.Enabled && boss.Physics.Enabled, 600));
            Assert.Equal(3, boss.HP);
        }

        [Fact]
        public void BeatingTheGhostBossOpensTheDoorWhichCompletesWorldOne()
        {
            TestGame.Start();
            var save = DataCenter.Instance.SaveGameData;
            save.MaxCompleteWorld = 1;
            Enter("01_boss");
            var boss = MeetTheGhost();
            boss.SetHp(1);                                // its stages are the test above
            var cat = Cat.Physics.Collider;               // the cat waits for the ghost to come within reach
            // This waits until the ghost's left edge is within 18 px of the cat's right edge and
            // its bottom is below the cat's centre, so that J lands.
            Assert.True(TestGame.StepUntil(() => boss.Physics.Collider.Bounds.Left < cat.Bounds.Right + 18
                && boss.Physics.Collider.Bounds.Bottom > cat.Bounds.Center.Y, 1200));
            TestGame.Press(Keys.J);
            Assert.True(TestGame.StepUntil(() => boss.HP == 0, 30));
            Assert.True(TestGame.StepUntil(() => One<Door>().CouldEnter, 900));
            TestGame.Hold(Keys.Right);
            // Walking through the door raises MaxCompleteWorld from 1 to 2 in memory, and the
            // reload after it shows the new value was saved.
            Assert.True(TestGame.StepUntil(() => save.MaxCompleteWorld == 2, 900));
            TestGame.Hold();
            DataCenter.Instance.Load();
            Assert.Equal(2, DataCenter.Instance.SaveGameData.MaxCompleteWorld);
            Assert.True(TestGame.StepUntil(() => Core.Scene is StoryScene s && s.StoryBoard is StoryBoardWorld02, 300));
            TestGame.Step(60);                            // the way in
        }
    }
}
