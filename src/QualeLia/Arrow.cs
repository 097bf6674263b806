/*
 * An enemy arrow that is rotated to face its Direction. It sits only on the enemy-weapon physics
 * layer and collides only with the hero layer. It first plays Appear with physics disabled; when
 * that animation ends, StartFire turns physics on and Update begins moving it. Collisions call
 * OnHit on the struck entity's hitable components and then explode the arrow, except for
 * horizontal hits on the Player. Being hit itself spawns a flying sprite, reports the arrow to a
 * LevelScene, and destroys it.
 */
using System.Collections.Generic;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using static GalnoLio.Actor;
using GalnoLio.Utils;

namespace QualeLia
{
    public class Arrow : CatHeroHitItem, IUpdatable, IHurtable
    {
        private Direction direction;

        /// <summary>
        /// Seconds of paused movement, counted down in Update.
        /// </summary>
        public float FreezeTime { get; set; }

        public Arrow(Direction direction)
        {
            this.direction = direction;
        }

        protected override void OnInit()
        {
            var frameWidth = 16;
            var frameHeight = 24;
            HurtEnable = true;

            var appearTextures =
                Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("arrow_appear"), frameWidth, frameHeight);
            var idleTextures =
                Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("arrow_idle"), frameWidth, frameHeight);

            animator.AddAnimation("Appear", appearTextures.ToArray(), 16);
            animator.AddAnimation("Idle", idleTextures.ToArray(), 16);
        }

        protected override void OverrideRenderLayer()
        {
            animator.RenderLayer = -25;
        }

        protected override void OnAdd()
        {
            // Down, and any value not listed, keeps rotation 0.
            var rotate = 0;
            switch (direction)
            {
                case Direction.Up:
                    rotate = 180;
                    break;
                case Direction.Right:
                    rotate = -90;
                    break;
                case Direction.Left:
                    rotate = 90;
                    break;
            }

            Transform.RotationDegrees = rotate;

            // SetFlagExclusive replaces the whole value, so no other layer bits survive on either
            // field.
            Flags.SetFlagExclusive(ref Physics.Collider.PhysicsLayer, LayerMask.EnemyWeapon.GetLayerMask());
            Flags.SetFlagExclusive(ref Physics.Collider.CollidesWithLayers, LayerMask.Hero.GetLayerMask());

            // The velocity is set here but is only applied once Appear has finished, because
            // Update returns early while isAppearing is true.
            Speed = EntityUtils.GetOffsetVectorFromDirection(direction, 2);
            StartAppear();
        }

        private bool isAppearing = false;

        private void StartAppear()
        {
            isAppearing = true;
            Physics.Enabled = false;
            // ClampForever holds the last frame, and its completion reaches OnAnimEnd, which
            // starts the flight.
            animator.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
        }

        private void StartFire()
        {
            isAppearing = false;
            Physics.Enabled = true;
            animator.Play("Idle");
        }

        protected override void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "Appear":
                    StartFire();
                    break;
            }
        }

        /// <summary>
        /// This list is reused across collisions and cleared before each fill, so results from an
        /// earlier hit never leak into a later one.
        /// </summary>
        private List<IHitabled> hitableds = new List<IHitabled>();

        protected override void OnCollideX(CollideData data)
        {
            base.OnCollideX(data);
            // No collision data means a hit against something without an entity, so the arrow
            // explodes immediately.
            if (data == null)
            {
                Explode();
                return;
            }

            if (data.Entity != null)
            {
                hitableds.Clear();
                data.Entity.GetComponents(hitableds);
                if (hitableds.Count > 0)
                {
                    foreach (var hitable in hitableds)
                    {
                        if (hitable.CouldBeHited) hitable.OnHit(Entity);
                    }
                }
            }

            // A horizontal collision with the Player leaves the arrow intact, after OnHit has
            // already been delivered to the Player. The Y-axis handler below explodes regardless
            // of what it hit.
            var shouldExplode = true;
            if (data.Entity != null && data.Entity.HasComponent<Player>())
            {
                shouldExplode = false;
            }

            if (shouldExplode)
            {
                Explode();
            }
        }

        protected override void OnCollideY(CollideData data)
        {
            base.OnCollideY(data);
            if (data == null)
            {
                Explode();
                return;
            }

            if (data.Entity != null)
            {
                hitableds.Clear();
                data.Entity.GetComponents(hitableds);
                if (hitableds.Count > 0)
                {
                    foreach (var hitable in hitableds)
                    {
                        if (hitable.CouldBeHited) hitable.OnHit(Entity);
                    }
                }
            }

            Explode();
        }

        private void Explode()
        {
            var position = Transform.Position;
            // The sound plays only while the arrow is inside the camera bounds; the explosion and
            // the destroy always happen.
            if (Core.Scene.Camera.Bounds.Contains(position))
            {
                SoundUtils.PlaySfx("block_explode");
            }

            EntityUtils.CreateSmallExplosion(Transform.Position, (int)RenderLayer.Effect);
            Entity.Destroy();
        }

        public void Update()
        {
            if (isAppearing) return;
            // Example: FreezeTime 0.5 at 60 frames per second holds the arrow for about 30 frames,
            // then movement resumes.
            if (FreezeTime <= 0)
            {
                ApplyMovement();
            }
            else
            {
                FreezeTime -= Time.DeltaTime;
            }
        }

        public bool HurtEnable { get; set; }

        public void OnHurtTarget(Entity entity)
        {
        }


        protected override void OnHitStart(Entity entity)
        {
            // If the hitting entity has no AttackBox, the flying sprite goes in the positive
            // facing direction.
            int facing = 1;
            if (entity.HasComponent<AttackBox>())
            {
                facing = entity.GetComponent<AttackBox>().Facing;
            }

            // Only the first idle frame is used, as the sprite that flies away.
            var idleTextures =
                Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("arrow_idle"), 16, 24);
            //播放动画
            EntityUtils.CreateFlyingRotateEffect(idleTextures[0], Transform.Position, facing);
            SoundUtils.PlaySfx("big_coin_pickup");

            //加币
            if (Core.Scene is LevelScene levelScene)
            {
                levelScene.OnHitArrow(this);
            }

            Entity.Destroy();
        }
    }
}
