/*
 * A bee enemy that, on top of BaseBee, builds its own bomb thrower and five 24 by 24 animations
 * when it is initialized, and leaves a bomb behind when it dies.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;

namespace QualeLia{
    public class BombBee:BaseBee{
        private BombThrower bombThrower;
        
        public BombBee(int id) : base(id) {
        }

        /// <summary>
        /// OnInit has to run before OnDeadStateStart, because it creates the thrower that the death
        /// handler uses; every animation plays at 10 frames per second.
        /// </summary>
        protected override void OnInit() {
            bombThrower = new BombThrower();
            int w = 24;
            int h = 24;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_bee_idle"), w, h);
            var fallingSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_bee_falling"), w, h);
            var preAtkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_bee_pre_atk"), w, h);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_bee_attacking"), w, h);
            var knockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_bee_knock"), w, h);


            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("PreAttack", preAtkSprites.ToArray(), 10);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 10);
            animator.AddAnimation("Falling", fallingSprites.ToArray(), 10);
            animator.AddAnimation("Knock", knockSprites.ToArray(), 10);
        }
        
        protected override void OnDeadStateStart() {
            // The bomb spawns at the bee's own position, with Facing and the same arguments, 0 and
            // -120, that KingBomber passes when it dies.
            Vector2 bombPos = Transform.Position;
            bombThrower.CreateNormalBomb(bombPos, Facing, 0, -120);
        }
    }
}
