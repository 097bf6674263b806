/*
 * Stages the second story cutscene. It draws a tilemap and places the player, two small cacti
 * standing side by side at the middle of the screen and a large cactus waiting off the left edge.
 * It then scripts them on one timeline track. BOTTOM is the shared ground line: each entity is
 * centred half its height above it, so all their bottom edges sit at y=128. The player strikes the
 * right cactus, which explodes and is destroyed. The left cactus flees off the left edge and the
 * player follows. The large cactus then chases the player across to the right, and the end of its
 * move calls OnStoryEnd.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Timeline;
using GalnoLio.Utils;

namespace QualeLia
{
    public class StoryBoardWorld02 : StoryBoard
    {
        /// <summary>
        /// Y coordinate of the ground line in pixels. For example, a 32-pixel cactus is centred at
        /// 128 - 16 = 112, and the 80-pixel big cactus at 128 - 40 = 88.
        /// </summary>
        const int BOTTOM = 128;

        public override void SetupScene()
        {
            AddBackground();
            AddCharacter();
        }

        private void AddBackground()
        {
            AddTilemap("story02.tmx");
        }

        private void AddCharacter()
        {
            AddPlayer();
            AddCactus();
        }

        /// <summary>
        /// Each of these getters searches the scene by entity name on every access, with no null
        /// check. Cactus02Animator must not be read after 3.3s, when "cactus_02" is destroyed.
        /// </summary>
        private SpriteAnimator PlayerAnimator
        {
            get
            {
                var playerEntity = Core.Scene.FindEntity("player");
                return playerEntity.GetComponent<SpriteAnimator>();
            }
        }
        private SpriteAnimator BigCactusAnimator
        {
            get
            {
                var bigCactusEntity = Core.Scene.FindEntity("BigCactus");
                return bigCactusEntity.GetComponent<SpriteAnimator>();
            }
        }
        private SpriteAnimator Cactus01Animator
        {
            get
            {
                var cactusEntity = Core.Scene.FindEntity("cactus_01");
                return cactusEntity.GetComponent<SpriteAnimator>();
            }
        }
        private SpriteAnimator Cactus02Animator
        {
            get
            {
                var cactusEntity = Core.Scene.FindEntity("cactus_02");
                return cactusEntity.GetComponent<SpriteAnimator>();
            }
        }

        /// <summary>
        /// Puts the two cacti so they meet at the screen's centre line: cactus_01 is centred 16
        /// pixels left of it and cactus_02 16 pixels right of it. Both reuse the same idle frames.
        /// Only cactus_01 also gets "CryRun", because it is the only cactus that runs later.
        /// </summary>
        private void AddCactus()
        {
            int TILE_SIZE = 32;
            int SCENE_WIDTH = BaseGameScene.Width;

            // 左边
            var entityCactus01 = Core.Scene.CreateEntity("cactus_01", new Vector2(SCENE_WIDTH / 2 - TILE_SIZE / 2, BOTTOM - TILE_SIZE / 2));

            var idleSprite = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("cactus_idle"), TILE_SIZE, TILE_SIZE);
            var cryRunSprite = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("cactus_cry_run"), TILE_SIZE, TILE_SIZE);

            var animCactus = entityCactus01.AddComponent(new SpriteAnimator(idleSprite[0]));
            animCactus.AddAnimation("Idle", idleSprite.ToArray(), 10);
            animCactus.AddAnimation("CryRun", cryRunSprite.ToArray(), 10);
            animCactus.Play("Idle");
            animCactus.RenderLayer = -30;


            // 右边
            var entityCactus02 = Core.Scene.CreateEntity("cactus_02", new Vector2(SCENE_WIDTH / 2 + TILE_SIZE / 2, BOTTOM - TILE_SIZE / 2));
            var animCactus2 = entityCactus02.AddComponent(new SpriteAnimator(idleSprite[0]));
            animCactus2.AddAnimation("Idle", idleSprite.ToArray(), 10);
            animCactus2.Play("Idle");
            animCactus2.RenderLayer = -30;

            AddBigCactus();
        }

        /// <summary>
        /// The big cactus is centred at x=-48, half its 96-pixel width left of the screen, so it
        /// starts just out of view. Its frames are cut from 96x80 cells.
        /// </summary>
        private void AddBigCactus()
        {
            var TILE_WIDTH = 96;
            var TILE_HEIGHT = 80;

            var entityBigCactus = Core.Scene.CreateEntity("BigCactus", new Vector2(-TILE_WIDTH / 2, BOTTOM - TILE_HEIGHT / 2));

            var idleSprite = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_cactus_idle"), TILE_WIDTH, TILE_HEIGHT);
            var animCactus = entityBigCactus.AddComponent(new SpriteAnimator());
            animCactus.AddAnimation("Idle", idleSprite.ToArray(), 10);
            animCactus.Play("Idle");
            animCactus.RenderLayer = -30;
        }

        /// <summary>
        /// Times are in seconds, and several windows overlap. The attack runs from 3s to 3.5s, with
        /// the explosion inside it from 3.3s to 3.5s. The block-out starts at 13s, before the big
        /// cactus's move ends at 15s and fires OnStoryEnd.
        /// </summary>
        public override void SetupTimeline()
        {
            Timeline tl = StoryScene.Timeline;
            Track track = new Track();
            tl.AddTrack(track);

            var player = Core.Scene.FindEntity("player");
            var entityCactus01 = Core.Scene.FindEntity("cactus_01");
            var cactus02 = Core.Scene.FindEntity("cactus_02");
            var bigCactusEntity = Core.Scene.FindEntity("BigCactus");

            // These repeat the sizes used in AddCactus and AddBigCactus. They must stay equal to
            // those sizes, or the move targets will no longer line the sprites up with BOTTOM and
            // the screen edges.
            var TILE_SIZE = 32;
            var BIG_CACTUS_WIDTH = 96;
            var BIG_CACTUS_HEIGHT = 80;

            var seqEmpty1 = new EmptySequence(1, 2);
            seqEmpty1.OnStartEvent += () =>
            {
                StoryScene.BlockIn(32);
            };
            track.AddSequence(seqEmpty1);

            // The target is read at setup time: 16 pixels right of cactus_02's centre, on the
            // ground line. So destroying cactus_02 later does not change where the player goes.
            var seqMove1 = new MoveToSequence(1, 3, player.Transform, new Vector2(cactus02.Transform.Position.X + TILE_SIZE / 2, BOTTOM - TILE_SIZE / 2));
            seqMove1.OnStartEvent += () =>
            {
                PlayerAnimator.FlipX = true;
                PlayerAnimator.Play("Run");
            };
            seqMove1.OnEndEvent += () =>
            {
                PlayerAnimator.Play("Idle");
            };
            track.AddSequence(seqMove1);

            var seqEmpty2 = new EmptySequence(3, 3.5f);
            seqEmpty2.OnStartEvent += () =>
            {
                PlayerAnimator.Play("Attack", SpriteAnimator.LoopMode.ClampForever);
                SoundUtils.PlaySfx("cat_attack", true);
            };
            seqEmpty2.OnEndEvent += () =>
            {
                PlayerAnimator.Play("Idle");
            };
            track.AddSequence(seqEmpty2);

            // Starts 0.3s into the attack. The explosion effect is placed 8 pixels below
            // cactus_02's centre, and then the entity is removed. The lambda uses the entity
            // captured at setup and does not look it up by name.
            var seqEmpty3 = new EmptySequence(3.3f, 3.5f);
            seqEmpty3.OnStartEvent += () =>
            {
                EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("enemy_explosion"), 32, 32, cactus02.Transform.Position + new Vector2(0, 8), 16);
                cactus02.Destroy();
                SoundUtils.PlaySfx("enemy_explode", true);
            };
            track.AddSequence(seqEmpty3);

            var seqEmpty4 = new EmptySequence(4f, 4.5f);
            seqEmpty4.OnStartEvent += () =>
            {
                Cactus01Animator.FlipX = true;
            };
            track.AddSequence(seqEmpty4);
            // The target x = -16 is half of the 32-pixel width past the left edge, so the cactus
            // ends exactly out of view. It was flipped at 4s, before the run starts at 4.5s.
            var seqMove2 = new MoveToSequence(4.5f, 7, entityCactus01.Transform, new Vector2(0 - 16, BOTTOM - TILE_SIZE / 2));
            seqMove2.OnStartEvent += () =>
            {
                Cactus01Animator.Play("CryRun");
                SoundUtils.PlaySfx("enemy_dead_fall", true);
            };
            track.AddSequence(seqMove2);

            // Follows the cactus to the same off-screen point, starting 1s later. FlipX is not
            // changed here, so the player keeps the flip set at the start of seqMove1.
            var seqMove4 = new MoveToSequence(5.5f, 8, player.Transform, new Vector2(0 - 16, BOTTOM - TILE_SIZE / 2));
            seqMove4.OnStartEvent += () =>
            {
                PlayerAnimator.Play("Run");
            };
            track.AddSequence(seqMove4);

            // Big Cactus            
            var seqAppear = new EmptySequence(9, 10);
            seqAppear.OnStartEvent += () =>
            {
                SoundUtils.PlaySfx("boss_appear", true);
            };
            track.AddSequence(seqAppear);

            // The player comes back from x=-16 and runs 16 pixels past the right edge with
            // "CryRun". The big cactus starts after it at 11s and ends 48 pixels past the edge at
            // 15s.
            var seqMove3 = new MoveToSequence(10, 14, player.Transform, new Vector2(BaseGameScene.Width + TILE_SIZE / 2, BOTTOM - TILE_SIZE / 2));
            seqMove3.OnStartEvent += () =>
            {
                PlayerAnimator.FlipX = false;
                PlayerAnimator.Play("CryRun");
            };
            track.AddSequence(seqMove3);

            var seqTriggerSound = new EmptySequence(10f, 13f);
            seqTriggerSound.OnStartEvent += () => SoundUtils.PlaySfx("enemy_dead_fall", true);
            track.AddSequence(seqTriggerSound);

            var seqMoveBigCactusRight = new MoveToSequence(11f, 15f, bigCactusEntity.Transform, new Vector2(BaseGameScene.Width + BIG_CACTUS_WIDTH / 2, BOTTOM - BIG_CACTUS_HEIGHT / 2));
            seqMoveBigCactusRight.OnEndEvent += OnStoryEnd;
            track.AddSequence(seqMoveBigCactusRight);

            var seqEmpty5 = new EmptySequence(13, 14);
            seqEmpty5.OnStartEvent += () =>
            {
                StoryScene.BlockOut();
            };
            track.AddSequence(seqEmpty5);
        }

        /// <summary>
        /// Called when the big cactus's move ends at 15s, after the block-out has started at 13s.
        /// </summary>
        public override void OnStoryEnd()
        {
            EnterLevel(2, "Content/Level/02_01.tmx");
        }

        protected override void EnterNextScene()
        {
            EnterLevel("Content/Level/02_01.tmx");
        }


        /// <summary>
        /// Left empty, so the story map creates no items.
        /// </summary>
        protected override void GenerateItems(Nez.Tiled.TmxMap map)
        {
        }
    }
}
