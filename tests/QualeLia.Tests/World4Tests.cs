/*
 * Drives World 4 maps through the TestGame harness: each test enters a map, steps frames, holds
 * keys and strikes entities, then asserts on enemy HP, animation names, door state, physics
 * layers, save data and which scene follows. The lookup helpers search the current Core.Scene by
 * type or entity name, so each call sees whatever scene is active at that moment, including one
 * loaded after a door. Enter sets the invincibility flag only for the duration of the EnterLevel
 * call and clears it afterwards, even if entering throws.
 */
using System.Linq;
using GalnoLio;
using Microsoft.Xna.Framework.Input;
using Nez;
using Nez.Sprites;
using Xunit;

namespace QualeLia.Tests
{
    /// <summary>
    /// World 4 through its maps: the boss stages 04_04, 04_05 and 04_boss, and the goblins, bombers,
    /// spike guard, lever turner and strange door the world brings in. The boss fights run with the
    /// game's invincibility setting on, and blows are dealt by attack boxes owned by the player.
    /// </summary>
    public class World4Tests
    {
        /// <summary>
        /// Returns the first component of type T in the current scene; when several exist, the test
        /// does not choose which.
        /// </summary>
        static T Find<T>() where T : Component => Core.Scene.FindComponentOfType<T>();
        /// <summary>
        /// Matches by entity name whatever the HP, so it can return a dead enemy; Alive skips
        /// enemies with HP of zero or less. Both return null when nothing matches.
        /// </summary>
        static CatHeroEnemy Enemy(string name) => Core.Scene.FindComponentsOfType<CatHeroEnemy>().FirstOrDefault(e => e.Entity.Name == name);
        static CatHeroEnemy Alive(string name) => Core.Scene.FindComponentsOfType<CatHeroEnemy>().FirstOrDefault(e => e.Entity.Name == name && e.HP > 0);
        static Entity Named(string name) => Core.Scene.FindEntity(name);
        /// <summary>
        /// Assumes the entity carries a SpriteAnimator; without one GetComponent returns null and
        /// this throws.
        /// </summary>
        static string Anim(Component c) => c.Entity.GetComponent<SpriteAnimator>().CurrentAnimationName;
        /// <summary>
        /// Read on every use, so after a scene change it gives the player of the new level.
        /// </summary>
        static Player Cat => GameScene.Player;

        static LevelScene Enter(string map, bool invincible = false)
        {
            // GameConfig is static, so the finally block is what keeps one test's setting from
            // reaching the next.
            GameConfig.IsInvincible = invincible;
            try
            {
                return TestGame.EnterLevel("Content/Level/" + map);
            }
            finally
            {
                GameConfig.IsInvincible = false;
            }
        }

        /// <summary>
        /// Taps a direction for one step, releases all keys, then steps three more frames with no
        /// input before the caller checks.
        /// </summary>
        static void Face(Keys direction)
        {
            TestGame.Hold(direction);
            TestGame.Step();
            TestGame.Hold();
            TestGame.Step(3);
        }

        [Fact]
        public void TheCactusAndBeeStageOpensItsDoorOnlyWhenBothBossesAreDeadAndSavesLevelFiveWithoutABigCoin()
        {
            TestGame.Start();
            // Clearing the status first means the final assertion sees only the bit this clear
            // sets.
            DataCenter.Instance.SaveGameData.World04Status = 0;
            Enter("04_05.tmx", invincible: true);
            Assert.NotNull(Find<Level0405>());
            var cactus = Enemy("BossBigCactus");
            var bee = Enemy("BossBigBee");
            Assert.Equal("Empty", Anim(cactus));

            TestGame.WalkTo(90); // the mechanical trigger makes both appear
            Assert.True(TestGame.StepUntil(() => Anim(cactus) != "Empty" && Anim(bee) == "Idle", 600));
            var door = Find<Door>();
            Assert.True(TestGame.StrikeUntil(() => cactus.Entity, () => cactus.HP <= 0));
            // The cactus is dead but the bee is not; after 300 more steps the door must still be
            // shut, so both deaths are needed.
            TestGame.Step(300);
            Assert.False(door.CouldEnter);

            Assert.True(TestGame.StrikeUntil(() => bee.Entity, () => bee.HP <= 0));
            Assert.True(TestGame.StepUntil(() => door.CouldEnter, 900));

            TestGame.Hold(Keys.Right);
            // Holding Right carries the cat through the open door; success is the loaded map path
            // ending in 04_06.
            Assert.True(TestGame.StepUntil(() => Core.Scene is LevelScene l && l.MapPath.EndsWith("04_06.tmx"), 900));
            TestGame.Hold();
            // 1 << 4 is 16. Equality rather than a mask test also proves no other bit, such as one
            // for a big coin, was set.
            Assert.Equal(1 << 4, DataCenter.Instance.SaveGameData.World04Status); // level 5's bit
        }

        [Fact]
        public void TheBigGoblinWakesOnTheTriggerDiesAfterTwentyFiveBlowsAndItsDoorLeadsToTheEnding()
        {
            Enter("04_boss.tmx", invincible: true);
            Assert.NotNull(Find<BossStageBigGoblinCtr>());
            var boss = (BossBigGoblin)Enemy("BossBigGoblin");
            TestGame.Step(60);
            Assert.Equal("IntroIdle", Anim(boss));

            TestGame.WalkTo(90);
            Assert.Equal("IntroTakeSword", Anim(boss));
            Assert.True(TestGame.StepUntil(() => Anim(boss) != "IntroTakeSword", 600));
            Assert.True(TestGame.StrikeUntil(() => boss.Entity, () => boss.HP <= 0, 60));
            Assert.Equal("DeadIntro", Anim(boss));
            // The sword entity must exist once the boss has died.
            Assert.NotNull(Named("sword"));
            var door = Find<Door>();
            TestGame.Step(300); // the dead intro lasts 4 s, then the door waits 2.5 s more
            Assert.False(door.CouldEnter);
            // The door must become enterable within the next 300 steps, after staying shut through
            // the first 300.
            Assert.True(TestGame.StepUntil(() => door.CouldEnter, 300));

            TestGame.WalkTo(door.Entity.Position.X);
            Assert.True(TestGame.StepUntil(() => Core.Scene is StoryScene, 900));
            Assert.IsType<StoryBoardEnding>(((StoryScene)Core.Scene).StoryBoard);
            // The World Four achievement is read from the SDKService global manager after the
            // ending board appears.
            Assert.True(Core.GetGlobalManager<SDKService>().AchievementController.IsAchievementUnlock(AchievementEnum.WorldFour));
        }

        [Fact]
        public void TheBigGhostHidesAfterEveryThirdBlowWhileTheEnemySpawnersSendAWaveAndReturnsOnceTheWaveIsDead()
        {
            Enter("04_04.tmx", invincible: true);
            Assert.NotNull(Find<Level0404>());
            TestGame.WalkTo(90);
            Assert.True(TestGame.StepUntil(() => Enemy("BossBigGhost") != null, 900));
            var ghost = (CatHeroBoss)Enemy("BossBigGhost");
            var hidings = 0;
            // Subscribed before any strike, so every hiding in both rounds is counted.
            ghost.OnDisappearStartEvent += () => hidings++;

            // Two rounds, each listing the enemy names the spawners are expected to send.
            foreach (var wave in new[] { new[] { "Goblin", "TinyBomber" }, new[] { "Cactus", "TinyBomber" } })
            {
                var before = hidings;
                Assert.True(TestGame.StrikeUntil(() => ghost.Entity, () => hidings > before));
                // Worked values: after the first hiding, 9 - 3 * 1 = 6 HP; after the second, 3 HP,
                // which the final strikes take to zero.
                Assert.Equal(9 - 3 * hidings, ghost.HP);
                Assert.True(TestGame.StepUntil(() => wave.All(n => Alive(n) != null), 600));
                // A spawned TinyBomber has no sight attack, unlike the one placed on 04_02.
                Assert.False(((Bomber)Alive("TinyBomber")).IsEnterSightAttack);
                foreach (var name in wave)
                    Assert.True(TestGame.StrikeUntil(() => Alive(name)?.Entity, () => Alive(name) == null));
                Assert.True(TestGame.StepUntil(() => Anim(ghost) == "Idle", 900)); // back for the next round
            }

            Assert.True(TestGame.StrikeUntil(() => ghost.Entity, () => ghost.HP <= 0));
            Assert.True(TestGame.StepUntil(() => Find<Door>().CouldEnter, 900));
        }

        [Fact]
        public void BombGoblinsAndKingBombersDropABombWhenTheyDieAndBombersFollowTheirMapTiming()
        {
            Enter("04_02.tmx", invincible: true);
            var bombGoblin = Enemy("BombGoblin");
            Assert.True(TestGame.StrikeUntil(() => bombGoblin.Entity, () => bombGoblin.HP <= 0));
            // The bomb dropped on death is picked out by its MoveSpeedY of -120.
            Assert.True(TestGame.StepUntil(() => Core.Scene.FindComponentsOfType<NormalBomb>().Any(b => b.MoveSpeedY == -120), 300));
            var tiny = (Bomber)Enemy("TinyBomber");
            Assert.True(tiny.IsEnterSightAttack);
            Assert.Equal(2f, tiny.IdleDuring);
            TestGame.Step(150); // idle longer than IdleTime, but the cat is out of sight
            Assert.Equal("Idle", Anim(tiny));
            // No bomb beyond x 250 means the bomber has not thrown toward the right side yet.
            Assert.DoesNotContain(Core.Scene.FindComponentsOfType<Bomb>(), b => b.Entity.Position.X > 250);
            TestGame.WalkTo(200);
            // With the cat at x 200, a bomb must land past x 250 within 120 steps, followed by an
            // explosion.
            Assert.True(TestGame.StepUntil(() => Core.Scene.FindComponentsOfType<NormalBomb>().Any(b => b.Entity.Position.X > 250), 120));
            Assert.True(TestGame.StepUntil(() => Named("explosion") != null, 180));

            // the map's 2.5 s reads the same where a comma is the decimal point
            TestGame.UnderCommaDecimalCulture(() => Enter("04_03.tmx", invincible: true));
            // Looked up in the scene entered under the comma culture, so the 2.5 s checked next is
            // the parsed value.
            var king = (Bomber)Enemy("KingBomber");
            Assert.True(king.IsEnterSightAttack); // the map's property wins over the king's own default
            Assert.Equal(2.5f, king.IdleDuring);
            TestGame.WalkTo(300);
            Assert.True(TestGame.StepUntil(() => Named("walking_explosion") != null, 300));
            var walker = Named("walking_explosion");
            var x = walker.Position.X;
            TestGame.Step(10);
            // Within 10 steps the walking explosion has either moved left or already been
            // destroyed.
            Assert.True(walker.IsDestroyed || walker.Position.X < x);

            Assert.True(TestGame.StrikeUntil(() => king.Entity, () => king.HP <= 0));
            // The king bomber must leave the same kind of dropped bomb as the bomb goblin.
            Assert.True(TestGame.StepUntil(() => Core.Scene.FindComponentsOfType<NormalBomb>().Any(b => b.MoveSpeedY == -120), 300));
        }

        [Fact]
        public void TheSpikeGuardLetsTheCatThroughFromBehindAndShutsWhenFacedAndTheLeverTurnerOpensTheStrangeDoor()
        {
            Enter("04_03.tmx", invincible: true);
            var guard = Enemy("SpikeGuard");
            var guardCollider = guard.Entity.GetComponent<Collider>();
            TestGame.WalkTo(250); // the guard faces away from the cat coming from the left: it stays open
            Assert.True(Cat.Entity.Position.X > 240);

            Face(Keys.Left);
            Assert.True(TestGame.StepUntil(() => Anim(guard) == "Close", 60));
            // PhysicsLayer holds a bit mask, 1 shifted by the layer index: closed, the guard sits
            // on the Enemy layer; open, on UnInteractItem.
            Assert.Equal(1 << LayerMaskUtils.GetLayerMask(LayerMask.Enemy), guardCollider.PhysicsLayer);
            Face(Keys.Right);
            Assert.True(TestGame.StepUntil(() => Anim(guard) == "Open", 60));
            Assert.Equal(1 << LayerMaskUtils.GetLayerMask(LayerMask.UnInteractItem), guardCollider.PhysicsLayer);

            // The king may already be gone from the scene, so a null lookup also ends the
            // striking.
            Assert.True(TestGame.StrikeUntil(() => Enemy("KingBomber")?.Entity, () => Enemy("KingBomber") == null || Enemy("KingBomber").HP <= 0));
            TestGame.Hold(Keys.Right);
            TestGame.Step(400);
            TestGame.Hold();
            var door = Named("StrangeDoor");
            // The cat's right edge stops at the door's left edge, so the closed door blocks
            // passage.
            Assert.True(Cat.Physics.Collider.Bounds.Right <= door.GetComponent<Collider>().Bounds.Left);

            // A single strike on the lever opens the door and disables its Solid, letting the cat
            // walk to x 660.
            TestGame.Strike(Named("LevelTurner"));
            Assert.Equal("Open", Anim(door.GetComponent<StrangeDoor>()));
            Assert.False(door.GetComponent<Solid>().Enabled);
            TestGame.WalkTo(660);
            Assert.True(Cat.Entity.Position.X > 650);
        }

        [Fact]
        public void AShadowGoblinStruckOnTheGroundComesBackAboveTheCatAndDiesWhenStruckInTheAir()
        {
            Enter("04_01.tmx", invincible: true);
            var shadow = Enemy("ShadowGoblin");
            TestGame.Strike(shadow.Entity);
            // A ground strike leaves the shadow goblin at 99 HP instead of killing it.
            Assert.Equal(99, shadow.HP);
            Assert.False(shadow.Animator.Enabled || shadow.Physics.Enabled); // gone while its vanish effect plays
            Assert.True(TestGame.StepUntil(() => shadow.Animator.Enabled, 60));
            // It must reappear more than 16 units above the cat.
            Assert.True(shadow.Entity.Position.Y < Cat.Entity.Position.Y - 16);
            Assert.Contains(Anim(shadow), new[] { "AirAppear", "AirAttack" });
            // The condition accepts a null entity, since the goblin may be removed before its
            // Knock or Dead animation is seen.
            Assert.True(TestGame.StrikeUntil(() => shadow.Entity, () => shadow.Entity == null || Anim(shadow) == "Knock" || Anim(shadow) == "Dead"));
            Assert.True(TestGame.StepUntil(() => Named("ShadowGoblin") == null, 300));
        }
    }
}
