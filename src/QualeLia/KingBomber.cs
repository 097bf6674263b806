/*
 * A larger Bomber with 32 by 24 sprites that does not attack just because the player comes into
 * sight, throws walking bombs, and drops a normal bomb when it dies.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio.Effect;

namespace QualeLia{
    public class KingBomber:Bomber{
        public KingBomber(int id) : base(id) {
        }
        
        protected override void InitData() {
            // Only IsEnterSightAttack is set here, and it is set to false; TinyBomber does not
            // override InitData.
            IsEnterSightAttack = false;
        }
        
        protected override void InitAnimator() {
            int w = 32;
            int h = 24;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/king_bomber_idle"), w, h);
            var knockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/king_bomber_knock"), w, h);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/king_bomber_atk"), w, h);
            var deadSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/king_bomber_dead"), w, h);

            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("Knock", knockSprites.ToArray(), 10);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 10);
            animator.AddAnimation("Dead", deadSprites.ToArray(), 10);
        }
        
        protected override void InitThrower() {
            bombThrower = new BombThrower();
        }
        
        protected override void CreateBomb() {
            // Bombs start 12 pixels above the entity position, since negative Y is up on screen,
            // and go to CreateWalkingBomb with Facing, 80 and 0.
            Vector2 bombPos = Transform.Position + new Vector2(0, -12);
            bombThrower.CreateWalkingBomb(bombPos, Facing, 80, 0);
        }
        
        protected override void OnDeadStateStart() {
            // On death a normal bomb is placed at the exact position, without the 12 pixel lift,
            // using 0 and -120.
            Vector2 bombPos = Transform.Position;
            bombThrower.CreateNormalBomb(bombPos, Facing, 0, -120);
        }
    }
}
