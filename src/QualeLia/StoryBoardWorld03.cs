/*
 * Stages the third story cutscene from a tilemap. Its "Objects" group supplies a honeycomb and
 * bomb bees, and the bees are tagged with TAG_BEE so that later code can find them as a group. The
 * bees start with a FadeOut component and a leftward speed. The timeline then makes the player
 * walk in and attack, which shakes the honeycomb. It swaps the bees' FadeOut for FadeIn, sends the
 * player fleeing left, and starts each bee's mover. The block-out's end event loads the level, so
 * the scene has to be set up before SetupTimeline looks up entities.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Timeline;
using GalnoLio.Utils;

namespace QualeLia
{
    public class StoryBoardWorld03 : StoryBoard
    {
        /// <summary>
        /// Entity tag shared by every bomb bee. It lets the Bees property collect them without
        /// needing their names.
        /// </summary>
        const int TAG_BEE = 110;

        /// <summary>
        /// Queries the scene again on every access. SetupTimeline reads it once when scheduling the
        /// bee moves, so bees created after that get no move sequence.
        /// </summary>
        private List<Entity> Bees
        {
            get
            {
                return Core.Scene.FindEntitiesWithTag(TAG_BEE);
            }
        }

        public override void SetupScene()
        {
            AddBackground();
            AddCharacter();
        }

        private void AddBackground()
        {
            AddTilemap("story03.tmx");
            // GenerateItems is handed Map only after AddTilemap has run, so the objects are read
            // from the story map that was just added.
            GenerateItems(Map);
        }

        /// <summary>
        /// Walks the "Objects" group and builds entities by object name. Names other than
        /// "HoneyComb" and "BombBee" are skipped. Each matching object gets its own entity at the
        /// object's centre.
        /// </summary>
        protected override void GenerateItems(Nez.Tiled.TmxMap map)
        {
            var objGroup = map.GetObjectGroup("Objects");
            foreach (var obj in objGroup.Objects)
            {
                switch (obj.Name)
                {
                    case "HoneyComb":
                        {
                            // Declared before the handler below so that the lambda captures this
                            // honeycomb's own animator. When the "Shake" animation completes, that
                            // animator goes back to "Idle".
                            SpriteAnimator animator = null;

                            int TILE_WIDTH = 64;
                            int TILE_HEIGHT = 64;

                            var honeyComb = Core.Scene.CreateEntity("HoneyComb", obj.GetCenter());

                            var idleSprite = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("honey_comb"), TILE_WIDTH, TILE_HEIGHT);
                            var shakeSprite = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("honey_comb_shake"), TILE_WIDTH, TILE_HEIGHT);

                            // No animation is started here. The timeline's "Shake" at 5.3s is the
                            // first one played.
                            animator = honeyComb.AddComponent(new SpriteAnimator());
                            animator.AddAnimation("Idle", idleSprite.ToArray(), 10);
                            animator.AddAnimation("Shake", shakeSprite.ToArray(), 10);

                            animator.RenderLayer = -20;
                            animator.OnAnimationCompletedEvent += (string animName) =>
                            {
                                switch (animName)
                                {
                                    case "Shake":
                                        animator.Play("Idle");
                                        break;
                                }
                            };
                        }
                        break;
                    case "BombBee":
                        {
                            int TILE_SIZE = 24;
                            var bombBee = Core.Scene.CreateEntity("BombBee", obj.GetCenter());
                            // The tag is set so that the Bees property and the timeline can find
                            // this bee.
                            bombBee.SetTag(TAG_BEE);

                            var idleSprite = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_bee_idle"), TILE_SIZE, TILE_SIZE);

                            var animator = bombBee.AddComponent(new SpriteAnimator());
                            animator.AddAnimation("Idle", idleSprite.ToArray(), 10);
                            animator.RenderLayer = -30;
                            animator.FlipX = true;
                            animator.Play("Idle");

                            // Starts the bee with a FadeOut component. At 7s the timeline removes
                            // it and adds FadeIn in its place.
                            bombBee.AddComponent(new FadeOut(0.02f));

                            var mover = bombBee.AddComponent(new StoryMoveObject());
                            // The speed is set here, -70 on X, which is leftward. The timeline
                            // calls StartMove on each bee at 9s.
                            mover.Speed = new Vector2(-70, 0);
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

            var player = Core.Scene.FindEntity("player");
            var playerAnimator = player.GetComponent<SpriteAnimator>();

            // If the map has more than one "HoneyComb", only the one returned by FindEntity is
            // shaken.
            var honeyComb = Core.Scene.FindEntity("HoneyComb");
            var combAnimator = honeyComb.GetComponent<SpriteAnimator>();

            var seqEmpty1 = new EmptySequence(1, 2);
            seqEmpty1.OnStartEvent += () =>
            {
                StoryScene.BlockIn(32);
            };
            track.AddSequence(seqEmpty1);

            var seqMove1 = new MoveToSequence(1, 4, player.Transform, GetStopPoint());
            seqMove1.OnEndEvent += () =>
            {
                playerAnimator.Play("Idle");
            };
            track.AddSequence(seqMove1);

            var seqAttack = new EmptySequence(5, 6);
            seqAttack.OnStartEvent += () =>
            {
                playerAnimator.Play("Attack", SpriteAnimator.LoopMode.ClampForever);
                SoundUtils.PlaySfx("cat_attack", true);
            };
            seqAttack.OnEndEvent += () =>
            {
                playerAnimator.Play("Idle");
            };
            track.AddSequence(seqAttack);

            // Starts 0.3s into the attack, so the comb reacts after the swing begins.
            var seqShake = new EmptySequence(5.3f, 6);
            seqShake.OnStartEvent += () =>
            {
                combAnimator.Play("Shake", SpriteAnimator.LoopMode.ClampForever);
            };
            track.AddSequence(seqShake);

            var seqShock = new EmptySequence(6, 7);
            seqShock.OnStartEvent += () =>
            {
                playerAnimator.Play("Shock", SpriteAnimator.LoopMode.ClampForever);
                SoundUtils.PlaySfx("big_coin_pickup", true);
            };
            track.AddSequence(seqShock);

            // Goes through every tagged bee when the sequence starts at 7s. Bees found then are
            // faded in even if they had no move scheduled.
            var seqAppear = new EmptySequence(7, 8);
            seqAppear.OnStartEvent += () =>
            {
                foreach (var bee in Bees)
                {
                    bee.RemoveComponent<FadeOut>();
                    var fadeIn = bee.AddComponent(new FadeIn(0.5f, true));
                }

                SoundUtils.PlaySfx("boss_appear", false);
            };
            track.AddSequence(seqAppear);

            // Runs the player to x=-32, left of the screen edge, over 8s to 12s. The bees start
            // moving during this run.
            var seqParallel = new MoveToSequence(8, 12, player.Transform, new Vector2(-32, player.Transform.Position.Y));
            seqParallel.OnStartEvent += () =>
            {
                playerAnimator.FlipX = true;
                playerAnimator.Play("CryRun");
                SoundUtils.PlaySfx("enemy_dead_fall", true);
            };
            track.AddSequence(seqParallel);

            // Builds one 9s-to-10s sequence per bee. Each lambda captures its own loop variable.
            // The null check skips any bee that no longer has a StoryMoveObject.
            foreach (var bee in Bees)
            {
                var seqMoveBee = new EmptySequence(9, 10);
                seqMoveBee.OnStartEvent += () =>
                {
                    var mover = bee.GetComponent<StoryMoveObject>();
                    if (mover != null) mover.StartMove();
                };
                track.AddSequence(seqMoveBee);
            }


            // The block-out runs from 11s to 12s. The level loads when it ends, not when a move
            // ends.
            var seqEmpty2 = new EmptySequence(11, 12);
            seqEmpty2.OnStartEvent += () =>
            {
                StoryScene.BlockOut();
            };
            seqEmpty2.OnEndEvent += OnStoryEnd;
            track.AddSequence(seqEmpty2);
        }

        public override void OnStoryEnd()
        {
            EnterLevel(2, "Content/Level/03_01.tmx");
        }

        protected override void EnterNextScene()
        {
            EnterLevel("Content/Level/03_01.tmx");
        }
    }
}
