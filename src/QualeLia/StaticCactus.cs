/*
 * A cactus that ignores animation-end events and, while idle, only applies movement once its
 * freeze time has run out.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;

namespace QualeLia{
    public class StaticCactus:Cactus{
        public StaticCactus(int id) : base(id) {
        }
        
        protected override void OnAnimEnd(string animName) {
            
        }

        protected override void InitAnimator() {
            int w = 32;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("cactus_idle"), w,w);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("cactus_atk"), w,w);
            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 10);
        }

        protected override void OnIdleStateUpdate(float deltaTime) {
            // While FreezeTime is positive it is counted down in seconds, and no movement is
            // applied on that frame.
            if (FreezeTime <= 0) {
                ApplyMovement();
            }
            else {
                FreezeTime -= Time.DeltaTime;
            }
        }

        /// <summary>
        /// This only sets SpeedX; the move takes effect when ApplyMovement runs in a later idle
        /// update.
        /// </summary>
        public void TryMoveX(int amount) {
            SpeedX = amount;
        }
    }
}
