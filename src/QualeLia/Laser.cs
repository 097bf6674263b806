/*
 * A vertical laser beam owned by a LaserSpawner that stretches from its position down to the first
 * solid below it. When added, it measures the drop, scales the sprite and resizes the box collider
 * to that length, then places a particle effect at the beam's foot. The spawner turns the beam,
 * its physics and the particle on and off together through ToggleLaser. Attacks have no effect on
 * the beam.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class Laser : CatHeroEnemy
    {
        private readonly LaserSpawner laserSpawner;
        private SpriteAnimator particleAnimator;

        public Laser(int id, LaserSpawner laserSpawner) : base(id)
        {
            this.laserSpawner = laserSpawner;
        }

        protected override void OnInit()
        {
            animator = Entity.AddComponent(new SpriteAnimator());
            var sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("laser_vertical"), 16, 16);
            UpdateOrigin(sprites);
            animator.AddAnimation("Idle", sprites.ToArray(), 10);
            animator.RenderLayer = -20;
        }

        protected override void OnAdd()
        {
            HurtEnable = true;
            animator.Play("Idle");

            // Half the starting collider height is added to the probed distance: with a 16 tall
            // collider and solid 40 pixels below, length is 48.
            int length = FindTargetLength() + (int)(Physics.Collider.Bounds.Height / 2);
            SetHeight(length);

            // This must follow SetHeight, because the particle is placed at the bottom of the
            // resized collider bounds.
            CreateParticle();
        }

        private void CreateParticle()
        {
            int tileSize = 16;
            int width = 16;
            var rect = Physics.Collider.Bounds;
            var bottom = rect.Bottom;
            var centerX = rect.Center.X;
            var entity = Core.Scene.CreateEntity("particle", new Vector2(centerX, bottom - tileSize / 2));
            particleAnimator = entity.AddComponent(new SpriteAnimator());
            particleAnimator.RenderLayer = (int)RenderLayer.Effect;
            var sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("laser_particle"), tileSize, width);
            particleAnimator.AddAnimation("Idle", sprites.ToArray(), 10);
            particleAnimator.Play("Idle");
            // The particle starts hidden and is shown only when ToggleLaser(true) is called.
            particleAnimator.Enabled = false;
        }

        public void ToggleLaser(bool flag)
        {
            Animator.Enabled = flag;
            if (Physics != null)
                Physics.Enabled = flag;
            if(particleAnimator != null)
                particleAnimator.Enabled = flag;
        }

        protected override void OnAnimEnd(string animName)
        {
        }

        protected override void UpdateLogic()
        {

        }

        public override void OnHurtTarget(Entity entity)
        {
            
        }

        public override bool CouldBeHited => false;

        private void UpdateOrigin(List<Sprite> sprites)
        {
            // The origin sits at the top centre of each 16 by 16 frame, so scaling on Y stretches
            // the beam downward from its position.
            EntityUtils.UpdateOrigin(sprites, new Vector2(8, 0));
        }

        private void SetHeight(float length)
        {
            // Frames are 16 tall, so a length of 48 gives a Y scale of 3 and a collider offset of
            // 24, making the collider span 48 pixels down from the position.
            var scaleY = length / 16;
            Transform.Scale = new Vector2(1, scaleY);

            var c = (BoxCollider)Physics.Collider;
            var factor = 1;
            c.LocalOffset = new Vector2(c.LocalOffset.X, factor * length / 2);
            c.Height = length;
        }

        /// <summary>
        /// Probes 1 px steps downward to the bottom of the level; if nothing solid is found, the
        /// full level height is used.
        /// </summary>
        private int FindTargetLength()
        {
            var limit = GameScene.LevelHeight - (int)Transform.Position.Y;
            var factor = 1;
            for (int i = 1; i < limit; i++)
            {
                var checkPos = new Vector2(0, factor * i);
                var step1 = physics.CheckTileMapUpDown(checkPos);
                var step2 = physics.CheckSolid(checkPos);
                if (step1 || step2)
                {
                    return i;
                }
            }

            return GameScene.LevelHeight;
        }

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // none
        }
    }
}
