/*
 * Plays the opening cutscene. SetupScene loads the opening tilemap, spawns the story goblin from
 * its object layer, builds the level and places the player fishing. SetupTimeline lays out one
 * track from 1 s to 12 s. A bomb is thrown, the shocked player drops a fish, the goblin runs to
 * its fall point and on to the spawner, where the fish is removed, and then both characters run to
 * EndPoint while the screen blocks out. The goblin's transform and map points are read while the
 * track is built, so SetupScene must run first. The player's arrival at 12 s calls OnStoryEnd,
 * which fades into the first world's story scene.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using System;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Timeline;
using GalnoLio.Utils;

namespace QualeLia
{
    public class StoryBoardOpening : StoryBoard
    {
        // Constants
        private const int DesignWidth = 320;
        private const int DesignHeight = 180;

        // Properties
        private Level level;
        public Level Level => level;

        // Entities
        private SpriteAnimator goblinAnimator;

        /// <summary>
        /// AddBackground runs first, so goblinAnimator exists and Map holds the tilemap before the
        /// level is built from it.
        /// </summary>
        public override void SetupScene()
        {
            // Setup the tilemap

            // This scene is for story board. 
            // it is like one frame of an animation
            // control the movement of camera

            AddBackground();

            string levelFileName = "story_opening.tmx";
            string levelUrl = ContentUtils.UrlFromLevel(levelFileName);
            level = new CatHeroLevel(Map, levelUrl);

            // Add player
            AddPlayer();
            // The player stays fishing until the bomb sequence shocks it at 5 s.
            playerAnimator.Play("Fishing");

            // Reset all stuffs
            RoomManager.Instance.Clear();
            level.CreateObjects();
        }

        private void AddBackground()
        {
            AddTilemap("story_opening.tmx");
            GenerateItems(Map); // use the objects in tilemap to spawn items
        }

        public override void OnLevelInEnd()
        {
            // Skipping is turned off for this story, so it runs on to OnStoryEnd.
            StoryScene.CouldSkip = false;
        }

        /// <summary>
        /// Targets are computed once, while the track is built, not when each sequence starts. For
        /// example, moveSeqPlayer1 aims 32 px left of the player's spawn position, because that is
        /// where the player stands at build time.
        /// </summary>
        public override void SetupTimeline()
        {
            Timeline timeline = StoryScene.Timeline;

            var track = new Track();
            timeline.AddTrack(track);

            // 场景淡入
            var empty = new EmptySequence(1f, 2f);
            empty.OnStartEvent += () =>
            {
                StoryScene.BlockIn(32);
            };
            track.AddSequence(empty);

            // 在地上生成炸弹
            var seqBomb = new EmptySequence(4f, 5f);
            // At 4 s GenerateBomb throws a bomb from the map's "StoryBomb" point.
            seqBomb.OnStartEvent += GenerateBomb;
            track.AddSequence(seqBomb);

            // 被炸弹炸起来,掉落鱼
            var seqFall = new EmptySequence(5f, 5.5f);
            seqFall.OnStartEvent += () =>
            {
                // ClampForever holds the last Shock frame, so the pose stays until another Play
                // replaces it at 6 s.
                playerAnimator.Play("Shock", SpriteAnimator.LoopMode.ClampForever);
                GenerateFish();
            };
            seqFall.OnEndEvent += () =>
            {
                // At 5.5 s the player is flipped so that it faces the other way for its short run
                // back.
                playerAnimator.FlipX = true;
            };
            track.AddSequence(seqFall);

            // 炸出来的小怪走到中空处
            Vector2 fallDownPos = level.FindTmxObject("GoblinFallDownPoint").GetCenter();
            // From 5.5 s to 7 s the goblin moves to GoblinFallDownPoint in its "Fall" animation
            // and then goes idle.
            var moveSeqGoblin1 = new MoveToSequence(5.5f, 7f, goblinAnimator.Transform, fallDownPos);
            moveSeqGoblin1.OnStartEvent += () =>
            {
                SoundUtils.PlaySfx("goblin_pre_atk", true);
                goblinAnimator.Play("Fall");
            };
            moveSeqGoblin1.OnEndEvent += () =>
            {
                goblinAnimator.Play("Idle");
            };
            track.AddSequence(moveSeqGoblin1);

            // 小白回到原位
            var moveSeqPlayer1 = new MoveToSequence(6f, 7f, playerAnimator.Transform, playerAnimator.Transform.Position + new Vector2(-32, 0));
            moveSeqPlayer1.OnStartEvent += () =>
            {
                playerAnimator.Play("Run");
            };
            moveSeqPlayer1.OnEndEvent += () =>
            {
                playerAnimator.Play("Idle");
            };
            track.AddSequence(moveSeqPlayer1);

            // 炸出来的小怪目标
            Vector2 target = level.FindTmxObject("Spawner").GetCenter();
            // From 7 s to 8 s the goblin runs to the "Spawner" point.
            var moveSeqGoblin2 = new MoveToSequence(7f, 8f, goblinAnimator.Transform, target);
            moveSeqGoblin2.OnStartEvent += () =>
            {
                goblinAnimator.Play("Run");
            };
            // The goblin takes the fish when it reaches it at 8 s.
            moveSeqGoblin2.OnEndEvent += () =>
            {
                playerAnimator.Play("Idle");
                // The null-conditional skips the destroy if no "Fish" entity is found.
                Core.Scene.FindEntity("Fish")?.Destroy();
            };
            track.AddSequence(moveSeqGoblin2);

            // At 8 s the goblin switches to "HoldIdle" for half a second, and it is unflipped when
            // this sequence ends.
            var seqShowMischief = new EmptySequence(8f, 8.5f);
            seqShowMischief.OnStartEvent += () =>
            {
                SoundUtils.PlaySfx("touch_box", true);
                goblinAnimator.Play("HoldIdle");
            };
            seqShowMischief.OnEndEvent += () =>
            {
                goblinAnimator.FlipX = false;
            };
            track.AddSequence(seqShowMischief);

            // From 8.5 s to 11 s the goblin runs to EndPoint in its holding run.
            var moveSeqGoblin3 = new MoveToSequence(8.5f, 11f, goblinAnimator.Transform, level.FindTmxObject("EndPoint").GetCenter());
            moveSeqGoblin3.OnStartEvent += () =>
            {
                goblinAnimator.Play("HoldRun");
            };
            track.AddSequence(moveSeqGoblin3);

            var seqShowOpenEye = new EmptySequence(9f, 9.5f);
            // At 9 s, while the goblin is already running, the player turns back and plays the
            // clamped Shock pose again.
            seqShowOpenEye.OnStartEvent += () =>
            {
                playerAnimator.FlipX = false;
                playerAnimator.Play("Shock", SpriteAnimator.LoopMode.ClampForever);
                SoundUtils.PlaySfx("big_coin_pickup", false);
            };
            track.AddSequence(seqShowOpenEye);

            // From 9.5 s to 12 s the player chases to the same EndPoint. Its end event is what
            // ends the story, so changing this timing moves the scene change.
            var moveSeqPlayer2 = new MoveToSequence(9.5f, 12f, playerAnimator.Transform, level.FindTmxObject("EndPoint").GetCenter());
            moveSeqPlayer2.OnStartEvent += () =>
            {
                playerAnimator.Play("Run");
            };
            moveSeqPlayer2.OnEndEvent += OnStoryEnd;
            track.AddSequence(moveSeqPlayer2);

            // The screen starts blocking out at 11 s, a second before the player arrives and the
            // story ends.
            var seqOpening = new EmptySequence(11f, 12f);
            seqOpening.OnStartEvent += () =>
            {
                StoryScene.BlockOut();
            };
            track.AddSequence(seqOpening);
        }

        /// <summary>
        /// Builds the same spinning fish as the ending's thrown fish, but spawned at the player's
        /// position. The spin is removed and rotation reset to 0 when ActiveItem reports the floor.
        /// </summary>
        private void GenerateFish()
        {
            Entity fish = Core.Scene.CreateEntity("Fish", playerAnimator.Transform.Position + new Vector2(0, 0));
            fish.AddComponent(new Actor());
            fish.AddComponent(CatHeroLevel.GetTiledMapMover());

            var collider = fish.AddComponent(new BoxCollider(8, 8));
            // Keeps the 8x8 box unrotated while the sprite spins.
            collider.ShouldColliderScaleAndRotateWithTransform = false;
            // SetFlagExclusive leaves only the UnInteractItem bit as the fish's layer and only the
            // None mask bit as what it collides with.
            Flags.SetFlagExclusive(ref collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.UnInteractItem));
            Flags.SetFlagExclusive(ref collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.None));

            var animator = fish.AddComponent(new SpriteAnimator());

            List<Sprite> idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadHomeTexture("home_fish"), 8, 8);
            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.RenderLayer = -30;
            animator.Play("Idle");
            fish.AddComponent(new RotateObject(10f));

            var script = fish.AddComponent(new ActiveItem(new Vector2(0, -3)));
            script.OnTouchFloorEvent += () =>
            {
                fish.RemoveComponent<RotateObject>();
                fish.Transform.Rotation = 0f;
            };
        }

        /// <summary>
        /// Waits 2 s, then fades into a new StoryScene for StoryBoardWorld01. Because this is
        /// called from the 12 s arrival, the switch comes at about 14 s.
        /// </summary>
        public override void OnStoryEnd()
        {
            Sequence seq = Sequence.Create();
            seq.Add(new WaitAction(2f));
            seq.Add(new CallbackAction(() =>
            {
                var scene = new StoryScene(new StoryBoardWorld01());
                BaseGameScene.EnterSceneFade(scene);
            }));
            seq.Play();
        }

        protected override void EnterNextScene()
        {
            // Goes to the same next story scene immediately, without the 2-second wait.
            var scene = new StoryScene(new StoryBoardWorld01());
            BaseGameScene.EnterSceneFade(scene);
        }

        private void GenerateBomb()
        {
            // A new BombThrower is placed at the "StoryBomb" object's centre and throws one normal
            // bomb.
            var obj = level.FindTmxObject("StoryBomb");
            BombThrower bombThrower = new BombThrower();
            bombThrower.Position = obj.GetCenter();
            bombThrower.ThrowNormalBomb();
        }

        /// <summary>
        /// Only objects named "StoryGoblin" in the "Objects" group are handled. Unlike the ending,
        /// this goblin uses the "goblin_idle" atlas and has no "Fishing" animation. It starts
        /// flipped and plays nothing until the "Fall" animation at 5.5 s.
        /// </summary>
        protected override void GenerateItems(TmxMap map)
        {
            TmxObjectGroup itemGroup = map.GetObjectGroup("Objects");

            foreach (TmxObject tmxObject in itemGroup.Objects)
            {
                switch (tmxObject.Name)
                {
                    case "StoryGoblin":
                        Entity goblinAnimatorEntity = Core.Scene.CreateEntity("StoryGoblin", tmxObject.GetCenter());

                        List<Sprite> characterSpritesFall = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_fall"), 32, 32);
                        List<Sprite> characterSpritesIdle = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_idle"), 32, 32);
                        List<Sprite> characterSpritesHoldIdle = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_hold_idle"), 32, 32);
                        List<Sprite> characterSpritesHoldRun = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_hold_run"), 32, 32);
                        List<Sprite> characterSpritesRun = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_run_nosword"), 32, 32);

                        goblinAnimator = goblinAnimatorEntity.AddComponent(new SpriteAnimator());
                        goblinAnimator.AddAnimation("Fall", characterSpritesFall.ToArray(), 10);
                        goblinAnimator.AddAnimation("Idle", characterSpritesIdle.ToArray(), 10);
                        goblinAnimator.AddAnimation("HoldIdle", characterSpritesHoldIdle.ToArray(), 10);
                        goblinAnimator.AddAnimation("Run", characterSpritesRun.ToArray(), 10);
                        goblinAnimator.AddAnimation("HoldRun", characterSpritesHoldRun.ToArray(), 10);

                        goblinAnimator.RenderLayer = -60;
                        goblinAnimator.FlipX = true;
                        break;
                }
            }
        }
    }
}
