/*
 * Registers the tiny bee's animations from 24×24 sheets; all other logic is inherited from
 * BaseBee.
 */
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class TinyBee : BaseBee
    {
        public TinyBee(int id) : base(id) {}

        protected override void OnInit()
        {
            // animation
            int roleSpriteSize = 24;

            var spHeight = 24;

            // Each sheet is sliced into 24×24 cells, and every cell becomes a frame.
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("tiny_bee_idle"), roleSpriteSize, spHeight, 0, int.MaxValue);
            var fallingSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("tiny_bee_falling"), roleSpriteSize, spHeight, 0, int.MaxValue);
            var atkPreSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("tiny_bee_pre_atk"), roleSpriteSize, spHeight, 0, int.MaxValue);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("tiny_bee_attacking"), roleSpriteSize, spHeight, 0, int.MaxValue);

            var knockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("tiny_bee_knock"), roleSpriteSize, spHeight, 0, int.MaxValue);

            // Every animation runs at 10 frames per second except PreAttack, which runs at 6.
            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            // The falling sheet is played as Falling and the pre-attack sheet as PreAttack.
            animator.AddAnimation("PreAttack", atkPreSprites.ToArray(), 6);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 10);
            animator.AddAnimation("Falling", fallingSprites.ToArray(), 10);
            animator.AddAnimation("Knock", knockSprites.ToArray(), 10);
        }
    }
}
