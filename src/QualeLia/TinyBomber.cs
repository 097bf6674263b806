/*
 * The basic Bomber with 32 by 24 sprites, which throws normal bombs from 12 pixels above its
 * position and keeps the base Bomber data and death handling.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;

namespace QualeLia{
    public class TinyBomber : Bomber {
        public TinyBomber(int id) : base(id) {
        }

        protected override void InitAnimator() {
            int w = 32;
            int h = 24;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/bomber_idle"), w, h);
            var knockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/bomber_knock"), w, h);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/bomber_atk"), w, h);
            var deadSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/bomber_dead"), w, h);

            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("Knock", knockSprites.ToArray(), 10);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 10);
            animator.AddAnimation("Dead", deadSprites.ToArray(), 10);
        }
        
        /// <summary>
        /// Each bomber builds its own BombThrower, and CreateBomb needs this to have run first.
        /// </summary>
        protected override void InitThrower() {
            bombThrower = new BombThrower();
        }

        protected override void CreateBomb() {
            // The spawn offset and the arguments (Facing, 80, 0) match KingBomber, but this
            // creates a normal bomb instead of a walking one.
            Vector2 bombPos = Transform.Position + new Vector2(0, -12);
            bombThrower.CreateNormalBomb(bombPos, Facing, 80, 0);
        }
    }
}
