/*
 * Stages the fourth story cutscene. It draws the map and places the player. It also builds a
 * goblin statue animation from the map's "BigGoblin" object and keeps its animator in a field. The
 * timeline blocks the screen in, runs the player off the right edge, and then at 7s plays the
 * goblin's animation and a sound. At the same moment it starts the block-out, whose end at 8s
 * loads the level.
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
    public class StoryBoardWorld04 : StoryBoard
    {
        SpriteRenderer yellowBackground;
        /// <summary>
        /// Set only by GenerateItems. It stays null unless the map has a "BigGoblin" object, and
        /// the timeline's 7s handler uses it.
        /// </summary>
        SpriteAnimator goblinAnimator;

        public override void SetupScene()
        {
            AddBackground();
            AddCharacter();
        }

        private void AddBackground()
        {
            AddTilemap("story04.tmx");
            GenerateItems(Map);
        }

        /// <summary>
        /// Only objects named "BigGoblin" are used. If there are several, the field keeps the
        /// animator of the last one.
        /// </summary>
        protected override void GenerateItems(Nez.Tiled.TmxMap map)
        {
            var objGroup = map.GetObjectGroup("Objects");
            foreach (var obj in objGroup.Objects)
            {
                switch (obj.Name)
                {
                    case "BigGoblin":
                        {
                            int TILE_WIDTH = 72;
                            int TILE_HEIGHT = 72;

                            var goblinEntity = Core.Scene.CreateEntity("BigGoblin", obj.GetCenter());

                            var idleSprite = Sprite.SpritesFromAtlas(ContentUtils.LoadStoryTexture("Story04/big_goblin_statue"), TILE_WIDTH, TILE_HEIGHT);
                            // "Idle" is added here but not started. It first plays at 7s.
                            var animator = goblinEntity.AddComponent(new SpriteAnimator(idleSprite[0]));
                            animator.AddAnimation("Idle", idleSprite.ToArray(), 10);
                            animator.RenderLayer = -30;

                            goblinAnimator = animator;
                        }
                        break;
                }
            }
        }

        private void AddCharacter()
        {
            AddPlayer();
        }

        public override void SetupTimeline()
        {
            Timeline tl = StoryScene.Timeline;
            Track track = new Track();
            tl.AddTrack(track);

            var seqEmpty1 = new EmptySequence(1, 2);
            seqEmpty1.OnStartEvent += () =>
            {
                StoryScene.BlockIn(16);
            };
            track.AddSequence(seqEmpty1);

            var player = Core.Scene.FindEntity("player");
            // Runs the player 32 pixels past the right edge over 5 seconds and keeps its Y. No
            // animation is switched for this run.
            var seqRun1 = new MoveToSequence(1, 6, player.Transform, new Vector2(BaseGameScene.Width + 32, player.Transform.Position.Y));
            track.AddSequence(seqRun1);

            var seqEmpty2 = new EmptySequence(7, 8);
            seqEmpty2.OnStartEvent += () =>
            {
                // ClampForever plays the statue frames once and holds the last one.
                goblinAnimator.Play("Idle", SpriteAnimator.LoopMode.ClampForever);
                SoundUtils.PlaySfx("boss_appear", false);
            };
            track.AddSequence(seqEmpty2);


            // Shares the 7s-to-8s window with the goblin sequence, so the block-out starts as the
            // statue animates. OnStoryEnd runs when it ends.
            var seqEmpty3 = new EmptySequence(7, 8);
            seqEmpty3.OnStartEvent += () =>
            {
                StoryScene.BlockOut();
            };
            seqEmpty3.OnEndEvent += OnStoryEnd;
            track.AddSequence(seqEmpty3);
        }

        public override void OnStoryEnd()
        {
            EnterLevel(2, "Content/Level/04_01.tmx");
        }
        protected override void EnterNextScene()
        {
            EnterLevel("Content/Level/04_01.tmx");
        }
    }
}
