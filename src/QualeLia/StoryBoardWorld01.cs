/*
 * Stages the first story cutscene: a tilemap backdrop, the player and a ghost, then one timeline
 * track that scripts them by time in seconds. SetupScene has to run before SetupTimeline, because
 * the timeline looks up the "player" and "ghost" entities and reads their positions when it is
 * built. The sequences call the private handlers below at their start and end. These handlers swap
 * animations, flip sprites, move the ghost and play sounds. The ghost's end event calls
 * OnStoryEnd, which loads the level.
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
    public class StoryBoardWorld01 : StoryBoard
    {
        public override void SetupScene()
        {
            AddBackground();
            AddCharacter();
        }

        private void AddBackground()
        {
            AddTilemap("story01.tmx");
        }

        private void AddCharacter()
        {
            AddPlayer();
            AddGhost();
        }

        /// <summary>
        /// Places the ghost at the centre of the "BigGhost" object in the map's "Objects" group. It
        /// cuts the idle frames from 64x64 cells of the atlas and adds a FadeIn component. The
        /// timeline later fades this entity's renderable in and out.
        /// </summary>
        private void AddGhost()
        {
            int TILE_SIZE = 64;
            var objGroup = Map.GetObjectGroup("Objects");

            var ghost = objGroup.Objects["BigGhost"];
            var entityGhost = Core.Scene.CreateEntity("ghost", ghost.GetCenter());

            var idleSprite = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_ghost_idle"), TILE_SIZE, TILE_SIZE);
            var animGhost = entityGhost.AddComponent(new SpriteAnimator(idleSprite[0]));
            animGhost.AddAnimation("Idle", idleSprite.ToArray(), 10);
            animGhost.Play("Idle");
            animGhost.RenderLayer = -30;

            entityGhost.AddComponent(new FadeIn());
        }

        /// <summary>
        /// Searches the scene by name on every access and does no null check, so it needs an entity
        /// named "player" that has a SpriteAnimator.
        /// </summary>
        private SpriteAnimator PlayerAnimator
        {
            get
            {
                var playerEntity = Core.Scene.FindEntity("player");
                return playerEntity.GetComponent<SpriteAnimator>();
            }
        }
        /// <summary>
        /// Same lookup for the ghost. It is only valid once AddGhost has created the "ghost"
        /// entity.
        /// </summary>
        private SpriteAnimator GhostAnimator
        {
            get
            {
                var ghostEntity = Core.Scene.FindEntity("ghost");
                return ghostEntity.GetComponent<SpriteAnimator>();
            }
        }

        /// <summary>
        /// Used as the start handler for the first run. FlipX false here is paired with FlipX true
        /// in the left run, so the same "Run" frames serve both directions.
        /// </summary>
        private void OnPlayerRunRightStart()
        {
            var animator = PlayerAnimator;
            animator.FlipX = false;
            animator.Play("Run");
        }
        private void OnPlayerRunLeftStart()
        {
            var animator = PlayerAnimator;
            animator.FlipX = true;
            animator.Play("Run");
        }

        /// <summary>
        /// Runs the player off the right edge of the screen with the "CryRun" animation at 12s.
        /// OnPlayerRunEnd sets it back to "Idle" when the move finishes.
        /// </summary>
        private void OnPlayerRunFinalStart()
        {
            SoundUtils.PlaySfx("enemy_dead_fall", true);

            var animator = PlayerAnimator;
            animator.FlipX = false;
            animator.Play("CryRun");
        }

        private void OnPlayerRunEnd()
        {
            var animator = PlayerAnimator;
            animator.Play("Idle");
        }
        /// <summary>
        /// ClampForever plays "Shock" once and holds its last frame until the next Play call. It is
        /// triggered at 5.5s and again at 10s.
        /// </summary>
        private void OnPlayerShockStart()
        {
            var animator = PlayerAnimator;
            animator.Play("Shock", SpriteAnimator.LoopMode.ClampForever);
            SoundUtils.PlaySfx("big_coin_pickup", false);
        }

        /// <summary>
        /// Fires when the first ghost fade-in starts at 7s. At that point the player has reached
        /// the stop point. The ghost is put 48 pixels to the player's right and keeps its own Y.
        /// Example: a player at x=200 puts the ghost at x=248. FlipX is the reverse of the
        /// left-side version.
        /// </summary>
        private void OnGhostRightFadeIn()
        {
            var ghostEntity = Core.Scene.FindEntity("ghost");
            ghostEntity.Transform.Position = new Vector2(PlayerAnimator.Transform.Position.X + 48, ghostEntity.Transform.Position.Y);
            GhostAnimator.FlipX = true;

            SoundUtils.PlaySfx("boss_appear", false);
        }
        /// <summary>
        /// Mirror of OnGhostRightFadeIn for the fade-in at 11s. At that time the player stands at
        /// x=128 after the left run, so the ghost goes to x=80 and is not flipped.
        /// </summary>
        private void OnGhostLeftFadeIn()
        {
            var ghostEntity = Core.Scene.FindEntity("ghost");
            ghostEntity.Transform.Position = new Vector2(PlayerAnimator.Transform.Position.X - 48, ghostEntity.Transform.Position.Y);
            GhostAnimator.FlipX = false;

            SoundUtils.PlaySfx("boss_appear", false);
        }

        /// <summary>
        /// Every sequence goes on the same track, and their time windows overlap on purpose. The
        /// ghost fades out from 8s to 9s while the player runs left from 8s to 10s. The player's
        /// exit run (12s to 15s) overlaps the ghost's exit move (13s to 16s).
        /// </summary>
        public override void SetupTimeline()
        {
            Timeline tl = StoryScene.Timeline;
            Track track = new Track();
            tl.AddTrack(track);

            var player = Core.Scene.FindEntity("player");
            var ghost = Core.Scene.FindEntity("ghost");

            var seqEmpty1 = new EmptySequence(1, 2);
            seqEmpty1.OnStartEvent += () =>
            {
                StoryScene.BlockIn(32);
            };
            track.AddSequence(seqEmpty1);

            var seqMove1 = new MoveToSequence(1, 5, player.Transform, GetStopPoint());
            seqMove1.OnStartEvent += OnPlayerRunRightStart;
            seqMove1.OnEndEvent += OnPlayerRunEnd;
            track.AddSequence(seqMove1);

            var seqMove2 = new EmptySequence(5.5f, 7);
            seqMove2.OnStartEvent += OnPlayerShockStart;
            track.AddSequence(seqMove2);

            var seqFadeIn1 = new FadeInSequence(7, 8, ghost.GetComponent<RenderableComponent>());
            seqFadeIn1.OnStartEvent += OnGhostRightFadeIn;
            track.AddSequence(seqFadeIn1);

            // The Y target is read once, here, so the player keeps the height it has when the
            // timeline is built.
            var seqMove3 = new MoveToSequence(8f, 10f, player.Transform, new Vector2(128, player.Transform.Position.Y));
            seqMove3.OnStartEvent += OnPlayerRunLeftStart;
            seqMove3.OnEndEvent += OnPlayerRunEnd;
            track.AddSequence(seqMove3);
            var seqFadeOut2 = new FadeOutSequence(8, 9, ghost.GetComponent<RenderableComponent>());
            track.AddSequence(seqFadeOut2);

            var seqMove4 = new EmptySequence(10, 11);
            seqMove4.OnStartEvent += OnPlayerShockStart;
            track.AddSequence(seqMove4);

            var seqFadeIn2 = new FadeInSequence(11, 12, ghost.GetComponent<RenderableComponent>());
            seqFadeIn2.OnStartEvent += OnGhostLeftFadeIn;
            track.AddSequence(seqFadeIn2);

            // Targets 64 pixels past the right edge of the screen, which takes the player fully
            // out of view.
            var seqMove5 = new MoveToSequence(12, 15, player.Transform, new Vector2(BaseGameScene.Width + 64, player.Transform.Position.Y));
            seqMove5.OnStartEvent += OnPlayerRunFinalStart;
            seqMove5.OnEndEvent += OnPlayerRunEnd;
            track.AddSequence(seqMove5);
            var size = 64;
            // The target is half of the 64-pixel frame past the right edge, so the ghost's centre
            // ends just where its sprite leaves the screen. The end of this 16s move triggers the
            // level load.
            var seqMove6 = new MoveToSequence(13, 16, ghost.Transform, new Vector2(BaseGameScene.Width + size / 2, ghost.Transform.Position.Y));
            seqMove6.OnEndEvent += OnStoryEnd;
            track.AddSequence(seqMove6);

            // The block-out begins at 16, the same moment OnStoryEnd fires from the ghost's move;
            // OnStoryEnd waits 2 seconds before loading the level, so the block-out plays first.
            var seqEmpty2 = new EmptySequence(16, 17);
            seqEmpty2.OnStartEvent += () =>
            {
                StoryScene.BlockOut();
            };
            track.AddSequence(seqEmpty2);
        }

        /// <summary>
        /// Runs from the ghost's final move. It loads the same level as EnterNextScene, but through
        /// the overload with the leading 2.
        /// </summary>
        public override void OnStoryEnd()
        {
            EnterLevel(2, "Content/Level/01_01.tmx");
        }

        protected override void EnterNextScene()
        {
            EnterLevel("Content/Level/01_01.tmx");
        }


        /// <summary>
        /// Left empty, so the map produces no items. The ghost is built in AddGhost instead.
        /// </summary>
        protected override void GenerateItems(Nez.Tiled.TmxMap map)
        {
        }
    }
}
