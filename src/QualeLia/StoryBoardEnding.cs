/*
 * Plays the closing cutscene. SetupScene loads the ending tilemap and spawns the story goblin,
 * title and credit sprites from its object layer. It then builds the level, places the player in
 * its fishing pose and centres the camera on the first camera box. SetupTimeline lays out one
 * track of timed sequences from 1 s to 39 s that move the player and goblin between named map
 * points, swap their animations, throw a fish, fade the title in and pan the camera away. It reads
 * goblinAnimator.Transform and level objects while building, so SetupScene must run first. The
 * last sequence's end calls OnStoryEnd, which unlocks an achievement and fades to the title scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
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
    public class StoryBoardEnding : StoryBoard
    {
        // Constants
        private const int DesignWidth = 320;
        private const int DesignHeight = 180;

        // Properties
        private Level level;
        /// <summary>
        /// Stays null until SetupScene builds the level, and every map lookup in SetupTimeline and
        /// SetupCamera goes through it.
        /// </summary>
        public Level Level => level;

        // Entities
        private SpriteAnimator goblinAnimator;
        /// <summary>
        /// Set only when the map's object layer has an "EndTitle" object. It starts fully
        /// transparent (alpha 0) and stays invisible until seqEnd adds a FadeIn at 20 s.
        /// </summary>
        private SpriteRenderer endingSpriteRenderer;

        /// <summary>
        /// AddBackground runs first, so the goblin and title entities exist and Map holds the
        /// tilemap before the level is built from it. SetupCamera runs last because it reads
        /// objects from that level.
        /// </summary>
        public override void SetupScene()
        {
            // Setup the tilemap

            // This scene is for story board. 
            // it is like one frame of an animation
            // control the movement of camera

            AddBackground();

            string levelFileName = "story_ending.tmx";
            string levelUrl = ContentUtils.UrlFromLevel(levelFileName);
            level = new CatHeroLevel(Map, levelUrl);

            // Add player
            AddPlayer();
            // The player holds this pose until moveToSeq switches it to "Run" at 2 s.
            playerAnimator.Play("Fishing");

            // Reset all stuffs
            RoomManager.Instance.Clear();
            level.CreateObjects();

            SetupCamera();
        }

        private void SetupCamera()
        {
            // Camera box 1 is the opening view. Box 2 is the target of the slow pan that starts at
            // 26 s.
            TmxObject obj = level.FindTmxObjectByID("CameraBox", 1);
            Core.Scene.Camera.Position = obj.GetCenter();
        }

        public override void OnLevelInEnd()
        {
            // Skipping is turned off for this story, so the timeline always plays through to
            // OnStoryEnd.
            StoryScene.CouldSkip = false;
        }

        private void AddBackground()
        {
            AddTilemap("story_ending.tmx");
            GenerateItems(Map); // use the objects in tilemap to spawn items
        }

        /// <summary>
        /// Each sequence's two numbers are its start and end times on the single track. Nothing new
        /// starts between 21 s and 26 s or between 27 s and 38 s. In those gaps the title fade and
        /// the 12-second camera pan play out, and the track finishes at 39 s.
        /// </summary>
        public override void SetupTimeline()
        {
            Timeline timeline = StoryScene.Timeline;

            var track = new Track();
            timeline.AddTrack(track);

            // The song starts while the timeline is being built, not at a timed step. OnStoryEnd
            // stops it before leaving.
            SoundUtils.PlaySong("ending");

            // 场景淡入
            var empty = new EmptySequence(1f, 2f);
            empty.OnStartEvent += () =>
            {
                StoryScene.BlockIn(32);
            };
            track.AddSequence(empty);

            // 走向鱼
            var moveToSeq = new MoveToSequence(2f, 4f, playerAnimator.Transform, level.FindTmxObject("StopPoint").GetCenter());
            moveToSeq.OnStartEvent += () =>
            {
                playerAnimator.Play("Run");
            };
            moveToSeq.OnEndEvent += () =>
            {
                playerAnimator.Play("Idle");
            };
            track.AddSequence(moveToSeq);

            var seqShowHappyBubble = new EmptySequence(4f, 4.5f);
            seqShowHappyBubble.OnStartEvent += () =>
            {
                // The bubble appears 16 px above the goblin's position at 4 s. That is still its
                // map spawn point, because the goblin only starts moving at 5 s.
                EntityUtils.CreateAnim(ContentUtils.LoadEffectTexture("shock_bubble"), 16, 16, goblinAnimator.Transform.Position + new Vector2(0, -16), (int)RenderLayer.Effect, 10f);
                SoundUtils.PlaySfx("big_coin_pickup", true);
            };
            track.AddSequence(seqShowHappyBubble);

            var seqDropFish = new EmptySequence(4.5f, 5f);
            seqDropFish.OnStartEvent += () =>
            {
                goblinAnimator.Play("Idle");
                ThrowFish();
            };
            track.AddSequence(seqDropFish);

            // From 5 s to 7 s the goblin runs to EndPoint and leaves the fish behind.
            var moveToSeq2 = new MoveToSequence(5f, 7f, goblinAnimator.Transform, level.FindTmxObject("EndPoint").GetCenter());
            moveToSeq2.OnStartEvent += () =>
            {
                goblinAnimator.Play("Run");
                SoundUtils.PlaySfx("enemy_dead_fall", true);
            };
            track.AddSequence(moveToSeq2);

            // 走向老哥
            var moveToSeq3 = new MoveToSequence(7f, 9f, playerAnimator.Transform, level.FindTmxObject("StoryGoblin").GetCenter());
            moveToSeq3.OnStartEvent += () =>
            {
                playerAnimator.Play("Run");
            };
            moveToSeq3.OnEndEvent += () =>
            {
                EntityUtils.CreateAnim(ContentUtils.LoadEffectTexture("happy_bubble"), 16, 16, playerAnimator.Transform.Position + new Vector2(0, -16), (int)RenderLayer.Effect, 2f);
                playerAnimator.Play("Idle");
                SoundUtils.PlaySfx("cat_appear", true);
            };
            track.AddSequence(moveToSeq3);

            var seqThink = new EmptySequence(9f, 10f);
            seqThink.OnStartEvent += () =>
            {
                // The null-conditional keeps this harmless if no "Fish" entity is found, for
                // example if it was already removed.
                Core.Scene.FindEntity("Fish")?.Destroy();
                playerAnimator.Play("Fishing");
            };
            track.AddSequence(seqThink);

            // 走回去
            var moveToSeq4 = new MoveToSequence(12f, 15f, goblinAnimator.Transform, level.FindTmxObject("StoryGoblin").GetCenter() + new Vector2(32, 0));
            moveToSeq4.OnStartEvent += () =>
            {
                goblinAnimator.FlipX = true;
                goblinAnimator.Play("HoldRun");
            };
            moveToSeq4.OnEndEvent += () =>
            {
                goblinAnimator.Play("HoldIdle");
            };
            track.AddSequence(moveToSeq4);

            // 愣住
            var seqReactHold = new EmptySequence(16f, 17f);
            seqReactHold.OnStartEvent += () =>
            {
                EntityUtils.CreateAnim(ContentUtils.LoadEffectTexture("happy_bubble"), 16, 16, playerAnimator.Transform.Position + new Vector2(0, -16), (int)RenderLayer.Effect, 2f);
                SoundUtils.PlaySfx("cat_appear", true);
            };
            track.AddSequence(seqReactHold);

            // 坐下钓鱼
            var seqSitDown = new EmptySequence(17f, 18f);
            seqSitDown.OnStartEvent += () =>
            {
                goblinAnimator.Play("Fishing");
            };
            track.AddSequence(seqSitDown);

            // 镜头渐暗
            var seqBlockOut = new EmptySequence(18f, 19f);
            seqBlockOut.OnStartEvent += () =>
            {
                StoryScene.BlockOut();
            };
            track.AddSequence(seqBlockOut);

            // 结束
            var seqEnd = new EmptySequence(20, 21f);
            seqEnd.OnStartEvent += () =>
            {
                endingSpriteRenderer.Entity.AddComponent(new FadeIn(0.5f, true));
            };
            track.AddSequence(seqEnd);

            // 烧篝火结束
            var seqBurn = new EmptySequence(26f, 27f);
            seqBurn.OnStartEvent += () =>
            {
                // 火熄灭
                Core.Scene.FindEntity("BoneFire")?.Destroy();

                // 镜头推开
                TmxObject obj = level.FindTmxObjectByID("CameraBox", 2);

                // 缓慢推走
                var tween = Core.Scene.Camera.Transform.TweenPositionTo(obj.GetCenter(), 12f);
                // A linear ease keeps the 12-second pan at a steady speed, from 26 s to 38 s,
                // which ends just as seqSeeResult starts.
                tween.SetEaseType(Nez.Tweens.EaseType.Linear);
                tween.Start();
            };
            track.AddSequence(seqBurn);

            var seqSeeResult = new EmptySequence(38f, 39f);
            // OnStoryEnd is tied to this sequence's end, so it fires at 39 s. Its own 2-second
            // wait puts the title scene at about 41 s.
            seqSeeResult.OnEndEvent += OnStoryEnd;
            track.AddSequence(seqSeeResult);
        }

        /// <summary>
        /// Spawns the fish at the goblin's position with an Actor, the level's tiled map mover, an
        /// 8x8 collider and a one-animation sprite. It spins via RotateObject until ActiveItem
        /// reports a floor touch. The touch handler removes the spin and resets rotation to 0, so
        /// the fish lies level.
        /// </summary>
        private void ThrowFish()
        {
            Entity fish = Core.Scene.CreateEntity("Fish", goblinAnimator.Transform.Position + new Vector2(0, 0));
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

            // home_fish is cut into 8x8 frames to match the collider size.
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
        /// Unlocks the achievement, then waits 2 s before stopping the song and fading to the title
        /// scene built from title_scene.tmx.
        /// </summary>
        public override void OnStoryEnd()
        {
            CatHeroLevel.CheckAndUnlockAchievement(AchievementEnum.WeAreFriends);
            Sequence seq = Sequence.Create();
            seq.Add(new WaitAction(2f));
            seq.Add(new CallbackAction(() =>
            {
                SoundUtils.StopSong();

                var scene = new TitleScene(ContentUtils.UrlFromLevel("title_scene.tmx"));
                BaseGameScene.EnterSceneFade(scene);
            }));
            seq.Play();
        }

        /// <summary>
        /// Goes to the same title scene with no wait. It also unlocks the achievement, so both
        /// paths to the title grant it.
        /// </summary>
        protected override void EnterNextScene()
        {
            CatHeroLevel.CheckAndUnlockAchievement(AchievementEnum.WeAreFriends);
            var scene = new TitleScene(ContentUtils.UrlFromLevel("title_scene.tmx"));
            BaseGameScene.EnterSceneFade(scene);
        }

        /// <summary>
        /// Only objects named "StoryGoblin", "EndTitle" and "EndCredit" in the "Objects" group
        /// create entities, and any other name is ignored. If the group held several "StoryGoblin"
        /// or "EndTitle" objects, the fields would keep the last one created.
        /// </summary>
        protected override void GenerateItems(TmxMap map)
        {
            TmxObjectGroup itemGroup = map.GetObjectGroup("Objects");

            foreach (TmxObject tmxObject in itemGroup.Objects)
            {
                switch (tmxObject.Name)
                {
                    case "StoryGoblin":
                        // Every goblin atlas is cut into 32 by 32 frames.
                        int frameSize = 32;
                        Entity goblinAnimatorEntity = Core.Scene.CreateEntity("StoryGoblin", tmxObject.GetCenter());

                        List<Sprite> characterSpritesFishing = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_fishing"), frameSize, frameSize);
                        List<Sprite> characterSpritesFall = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_fall"), frameSize, frameSize);
                        List<Sprite> characterSpritesIdle = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_idle_nosword"), frameSize, frameSize);
                        List<Sprite> characterSpritesHoldIdle = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_hold_idle"), frameSize, frameSize);
                        List<Sprite> characterSpritesHoldRun = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_hold_run"), frameSize, frameSize);
                        List<Sprite> characterSpritesRun = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_run_nosword"), frameSize, frameSize);

                        // All six animations run at 10. The names must match the strings the
                        // timeline passes to Play, or those calls have nothing to play.
                        goblinAnimator = goblinAnimatorEntity.AddComponent(new SpriteAnimator());
                        goblinAnimator.AddAnimation("Fishing", characterSpritesFishing.ToArray(), 10);
                        goblinAnimator.AddAnimation("Fall", characterSpritesFall.ToArray(), 10);
                        goblinAnimator.AddAnimation("Idle", characterSpritesIdle.ToArray(), 10);
                        goblinAnimator.AddAnimation("HoldIdle", characterSpritesHoldIdle.ToArray(), 10);
                        goblinAnimator.AddAnimation("Run", characterSpritesRun.ToArray(), 10);
                        goblinAnimator.AddAnimation("HoldRun", characterSpritesHoldRun.ToArray(), 10);

                        goblinAnimator.RenderLayer = -60;
                        goblinAnimator.FlipX = false;
                        // The goblin starts unflipped and in "HoldIdle" until the 4.5 s drop
                        // switches it to "Idle".
                        goblinAnimator.Play("HoldIdle");
                        break;
                    case "EndTitle":
                        Entity endingTitleEntity = Core.Scene.CreateEntity("EndTitle", tmxObject.GetCenter());
                        Texture2D title = ContentUtils.LoadStoryTexture("Ending/end_title");
                        var renderer = endingTitleEntity.AddComponent(new SpriteRenderer(title));
                        renderer.RenderLayer = -100;
                        // Alpha 0 hides the title until seqEnd fades it in at 20 s.
                        renderer.Color = new Color(0, 0, 0, 0);
                        endingSpriteRenderer = renderer;
                        break;
                    case "EndCredit":
                        Entity endingCreditEntity = Core.Scene.CreateEntity("EndCredit", tmxObject.GetCenter());
                        Texture2D credit = ContentUtils.LoadStoryTexture("Ending/end_credit");
                        // The credit renderer is not stored or faded, so it is drawn at full
                        // colour from the start on the same layer as the title.
                        var renderer2 = endingCreditEntity.AddComponent(new SpriteRenderer(credit));
                        renderer2.RenderLayer = -100;
                        break;
                }
            }
        }
    }
}
