/*
 * Specialises Cactus with its own sprites and a shot. Entering the attack state plays Attack once
 * and holds its last frame, and each update watches for a frame change. Stepping onto frame 3
 * plays a sound and spawns a bullet, and when Attack ends the cactus returns to IdleState.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class TinyCactus : Cactus
    {
        /// <summary>
        /// Last animator frame seen in OnAttackStateUpdate, so the bullet fires once per step onto
        /// frame 3 rather than on every update spent there.
        /// </summary>
        private int lastFrame;

        public TinyCactus(int id) : base(id) {}

        protected override void InitAnimator()
        {
            int roleSpriteSize = 32;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("cactus_idle"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("cactus_atk"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);

            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 10);
        }

        protected override void OnAttackStateStart()
        {
            animator.Play("Attack", SpriteAnimator.LoopMode.ClampForever);
        }

        protected override void OnAttackStateUpdate(float deltaTime)
        {
            if (lastFrame != animator.CurrentFrame) {
                if (animator.CurrentFrame == 3) {
                    SoundUtils.PlaySfx("enemy_fire_bullet");
                    CreateBullet();
                }
                lastFrame = animator.CurrentFrame;
            }
        }

        private void CreateBullet()
        {
            // Spawn point is 8 pixels above the bottom centre of the collider.
            Vector2 offset = new Vector2(0, -8);
            var o = Physics.Collider.Bounds.Center;
            float y = Physics.Collider.Bounds.Bottom;
            var pos = new Vector2(o.X, y) + offset;
            var entity = Core.Scene.CreateEntity("bullet", pos);
            entity.AddComponent(new BoxCollider(8, 8));
            // The bullet entity gets an 8×8 collider, an Actor and the level's tile map mover
            // before the bullet component, which is given the cactus's facing.
            entity.AddComponent<Actor>(new Actor());
            entity.AddComponent<TiledMapMover>(CatHeroLevel.GetTiledMapMover());
            var bullet = entity.AddComponent(new TinyCactusBullet(Facing));
            bullet.MoveSpeed = 120;
            bullet.ReturnSpeed = 400;
        }

        protected override void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "Attack":
                    {
                        stateMachine.ChangeState<IdleState>();
                        break;
                    }
            }
        }
    }
}
