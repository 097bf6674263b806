/*
 * A breakable gem block that pays out coins as it is struck. Each counted hit lowers hp and plays
 * a one-shot shine that drops a coin. When hp goes below zero, the block switches to the break
 * state, disables physics and drops ten coins at once. ChangeState drives both the animation and
 * the coin spawning, and OnAnimEnd returns the block to idle once the shine finishes.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class GemsBlock : CatHeroHitItem
    {
        private enum State
        {
            Idle,
            Shine,
            Break,
        }
        private State currentState;

        private int hp;

        protected override void OnInit()
        {
            ShowAttackEffect = false;
            // Starting at 5, the first five hits leave hp at 4 through 0 and each shines out one
            // coin; the sixth brings it to -1 and breaks the block.
            hp = 5;

            int tileSize = 24;
            int tileSizeHeight = 24;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("gems_block_idle"), tileSize, tileSizeHeight);
            var shineSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("gems_block_shine"), tileSize, tileSizeHeight);
            // Break frames are 64 by 32, wider than the 24 by 24 block frames.
            var breakSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("gems_block_break"), 64, 32);

            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("Shine", shineSprites.ToArray(), 10);
            animator.AddAnimation("Break", breakSprites.ToArray(), 10);
        }

        protected override void OnAdd()
        {
            SnapToFloor();

            animator.Play("Idle");
        }

        protected override void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "Shine":
                    ChangeState(State.Idle);
                    break;

                default:
                    break;
            }
        }

        protected override void OnHitStart(Entity entity)
        {
            // A broken block ignores every further hit.
            if (hp < 0)
            {
                return;
            }

            hp--;
            IsHited = false;
            if (hp < 0)
            {
                ChangeState(State.Break);
            }
            else
            {
                ChangeState(State.Shine);
            }
        }

        private void ChangeState(State state)
        {
            currentState = state;
            // Coins are created through the level, so the current scene must be a GameScene whose
            // Level is a CatHeroLevel.
            var level = (Core.Scene as GameScene).Level as CatHeroLevel;
            switch (currentState)
            {
                case State.Idle:
                    animator.Play("Idle");
                    break;

                case State.Shine:
                    animator.Play("Shine", SpriteAnimator.LoopMode.ClampForever);
                    level.CreateActiveCoin(Transform.Position + new Vector2(0, -16));
                    break;

                case State.Break:
                    // Physics is disabled while breaking, and the clamped Break animation then
                    // stays on its last frame.
                    physics.Enabled = false;
                    for (int i = 0; i < 10; i++)
                    {
                        level.CreateActiveCoin(Transform.Position + new Vector2(0, -16));
                    }
                    animator.Play("Break", SpriteAnimator.LoopMode.ClampForever);
                    break;

                default:
                    break;
            }
        }
    }
}
