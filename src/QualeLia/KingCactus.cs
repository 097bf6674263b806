/*
 * A cactus boss whose attack fires a burst of three bullets. A pre-attack animation leads into a
 * slower Attack animation that replays, spawning one bullet each time it starts, until the count
 * is reached and the boss returns to idle.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;

namespace QualeLia{
    public class KingCactus : Cactus {
        private int attackCounter;
        private readonly int attackTimes = 3;
        
        public KingCactus(int id) : base(id) {
        }
        
        protected override void InitAnimator() {
            int w = 32;
            int h = 32;
            
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("king_cactus_idle"), w, h);
            var preAtkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("king_cactus_pre_atk"), w, h);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("king_cactus_atk"), w, h);

            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("PreAttack", preAtkSprites.ToArray(), 10);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 4);
        }

        protected override void OnAttackStateStart() {
            attackCounter = 0;
            // The counter resets each time the attack state is entered, so every attack fires its
            // own full burst.
            animator.Play("PreAttack",SpriteAnimator.LoopMode.ClampForever);
        }

        protected override void OnAnimEnd(string animName) {
            switch (animName) {
                case "PreAttack":
                    animator.Play("Attack",SpriteAnimator.LoopMode.ClampForever);
                    attackCounter++;
                    CreateBullet();
                    break;
                case "Attack":
                    // Worked through: PreAttack ends with the counter at 1; Attack then ends at 1
                    // and at 2, firing bullets two and three; the Attack that ends at 3 switches
                    // to IdleState, so three bullets are fired in total.
                    if (attackCounter >= attackTimes) {
                        stateMachine.ChangeState<IdleState>();
                        return;
                    }
                    
                    animator.Play("Attack",SpriteAnimator.LoopMode.ClampForever);
                    attackCounter++;
                    CreateBullet();
                    break;
            }
        }
        
        private void CreateBullet() {
            // The bullet spawns horizontally centered on the collider, 8 pixels above its bottom
            // edge, and is given Facing and a MoveSpeed of 160.
            Vector2 offset = new Vector2(0, -8);
            Vector2 centerPos = Physics.Collider.Bounds.Center;
            float bottom = Physics.Collider.Bounds.Bottom;
            Vector2 bulletPos = new Vector2(centerPos.X, bottom) + offset;
            
            Entity entity = Core.Scene.CreateEntity("bullet",bulletPos);
            entity.AddComponent(new BoxCollider(8, 8));
            entity.AddComponent(new Actor());
            entity.AddComponent(CatHeroLevel.GetTiledMapMover());
            KingCactusBullet bullet = entity.AddComponent(new KingCactusBullet(Facing));
            bullet.MoveSpeed = 160;
        }
    }
}
