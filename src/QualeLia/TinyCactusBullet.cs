/*
 * A cactus spike bullet that flies along its facing with a fading sprite trail and turns back
 * after striking something. InitData converts speeds to per-frame steps at 60 fps, sets up the
 * trail and shifts the collider. OnHit plays a sound, notifies the struck entity's AttackBox,
 * briefly pauses time through TimeService and then calls StartReturn. StartReturn reverses
 * direction at ReturnSpeed, and from then on the bullet collides only with enemies.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Effect;
using GalnoLio.Utils;

namespace QualeLia
{
    public class TinyCactusBullet : ReturnBullet
    {
        TimeSpriteTail Trail;
		public int ReturnSpeed = 160;
		public TinyCactusBullet(int facing) : base(facing)
        {
        }

        void InitTrail()
        {
            Trail = Entity.AddComponent(new TimeSpriteTail(animator));
            Trail.RenderLayer = (int)RenderLayer.BulletTail;
            Trail.SetTrailOffset(new Vector2(8 * Facing, 0));
            Trail.SetMaxSpriteInstances(240);
            Trail.SetSpawnDuring(0.02f);
            Trail.SetFadeDuration(0.1f);
            Trail.TargetScale = 1f;
            Trail.SetInitialColor(Color.White);
            Trail.EnableSpriteTrail();
        }

        protected override void InitAnimator()
        {
            int column = 16; 

            var idle_textures = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("cactus_spike"), column, column);
            animator.AddAnimation("Idle", idle_textures.ToArray(), 10);
			animator.RenderLayer = (int)RenderLayer.Bullet;
		}

        protected override void InitData()
        {
            float delta = 1 / 60f;
            // Pixels per second times 1/60 gives pixels per frame; for example, a MoveSpeed of 120
            // moves 2 pixels each frame.
            Speed = new Vector2(Facing * MoveSpeed, 0) * delta;
            InitTrail();
            InitBoxOffset();
        }

        void InitBoxOffset()
        {
            int offset = 4;
            // The collider moves 4 pixels against the facing, to -4 on x when facing is 1.
            Physics.Collider.SetLocalOffset(new Vector2(-Facing * offset, 0));
        }

        public override void OnHit(Nez.Entity entity)
        {
            SoundUtils.PlaySfx("hit");

            var attackBox = entity.GetComponent<AttackBox>();
            attackBox?.OnAttackTarget(Entity);

            var timeService = Nez.Core.GetGlobalManager<TimeService>();
            timeService.PauseTime(0.1f, 0.2f);
           
            StartReturn();
        }

        public override void StartReturn()
        {
            Physics.Collider.CollidesWithLayers.SetFlagExclusive(LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
            Facing = -1 * Facing;

            float delta = 1 / 60f;
            // A ReturnSpeed of 160 becomes about 2.67 pixels per frame in the flipped direction.
            Speed.X = (Facing * ReturnSpeed) * delta;
        }

        public override bool CouldBeHited => true;
    }
}
