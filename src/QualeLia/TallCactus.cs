/*
 * Implements a cactus pillar that grows from 16 pixels to its full height and shrinks back, over
 * and over. It is drawn by a separate head sprite entity and a tiled body entity. After an
 * optional one-time Delay, UpdateLogic maps elapsed time to a height on a triangle wave with
 * period During, and UpdateHeight moves both sprites and resizes the box collider. Hide turns
 * physics and both renderers off, and Appear restores them from the appear effect's callback.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using System;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class TallCactus : CatHeroEnemy
    {
        private SpriteRenderer headSpriteRenderer;
        private TiledSpriteRenderer bodyTiledRenderer;
        /// <summary>
        /// Full height in pixels; the base stays at Transform.Position.Y + cactusHeight / 2
        /// whatever the current height.
        /// </summary>
        private readonly int cactusHeight;
        private int minHeight = 16;
        /// <summary>
        /// Rectangle given at construction; its width and bottom are used for the resized collider.
        /// </summary>
        private readonly Rectangle originRect;

        public float During = 4f;
        public float Delay = 0f;
        private float timeCounter = 0;

        public TallCactus(int id, int height, Rectangle rect) : base(id) {
            cactusHeight = height;
            originRect = rect;
        }

        protected override void OnInit()
        {
            Animator.Enabled = false;
            HurtEnable = true;

            float headHeight = 16f;
            // Initial layout at full height, replaced by UpdateHeight(minHeight) in OnAdd. With
            // cactusHeight 64, the head sits 24 above the position and the body 8 above it, 48
            // tall.
            var headPixelPos = Transform.Position + new Vector2(0, -cactusHeight / 2 + headHeight / 2);
            var headEntity = Core.Scene.CreateEntity("tall_cactus_head", headPixelPos);
            headSpriteRenderer = headEntity.AddComponent(
                new SpriteRenderer(ContentUtils.LoadRoleTexture("tall_cactus_head"))
            );
            headSpriteRenderer.RenderLayer = -30;

            float bodyHeight = 16f;
            var bodyPixelPos = Transform.Position 
                + new Vector2(0, -cactusHeight / 2 + headHeight / 2 + bodyHeight);
            var bodyEntity = Core.Scene.CreateEntity("tall_cactus_body", bodyPixelPos);
            bodyTiledRenderer = bodyEntity.AddComponent(
                new TiledSpriteRenderer(ContentUtils.LoadRoleTexture("tall_cactus_body"))
            );
            bodyTiledRenderer.Height = cactusHeight - 16;
            bodyTiledRenderer.RenderLayer = -30;
            timeCounter = 0;
        }

        protected override void OnAdd()
        {
            InitLayerMask();
            UpdateHeight(minHeight);
        }

        public override void Hide()
        {
            Physics.Enabled = false;
            headSpriteRenderer.Enabled = false;
            bodyTiledRenderer.Enabled = false;
        }

        public override void Appear()
        {
            SoundUtils.PlaySfx("enemy_fire_bullet");
            var appearCenterPos = new Vector2(Transform.Position.X, Transform.Position.Y - originRect.Height / 2);  
            EntityUtils.CreateAppearEntity(appearCenterPos, cactusHeight, () => {
                Physics.Enabled = true;
                headSpriteRenderer.Enabled = true;
                bodyTiledRenderer.Enabled = true;
            });
        }

        // UPDATE HEIGHT
        private void UpdateHeight(float height)
        {
                float headHeight = 16;
                // bottomY is the ground Y at the pillar's bottom.
                var bottomY = (int)(Transform.Position.Y + cactusHeight / 2);
                var x = (int)Transform.Position.X;
                // The head centre sits height minus 8 above the base, and the body 16 below that.
                // Example: base 132 and height 16 put the head at 124 and the body at 140 with
                // zero height.
                headSpriteRenderer.Transform.Position = new Vector2(x, bottomY) 
                        + new Vector2(0, - height + headHeight / 2);
                bodyTiledRenderer.Transform.Position = new Vector2(x, bottomY)
                        + new Vector2(0, - height + headHeight / 2 + headHeight);
                bodyTiledRenderer.Height = (int)(height - headHeight);

                float colliderHeight = height;
                // 碰撞体不要碰到地面
                if (colliderHeight >= 16)
                {
                    colliderHeight = height - 8;
                }
                
                RectangleF collRect = new RectangleF(
                        originRect.X, originRect.Bottom - colliderHeight, 
                        originRect.Width, colliderHeight);
                var collider = Physics.Collider as BoxCollider;
                collider.SetSize(originRect.Width, colliderHeight);
                collider.SetLocalOffset(new Vector2(0, originRect.Center.Y + collRect.Center.Y));
        }

        protected override void OnAnimEnd(string animName)
        {
        }

        protected override void UpdateLogic()
        {
            // A hidden cactus keeps its timer paused.
            if (IsHiding) return;

            timeCounter += Time.DeltaTime;

            if (timeCounter <= Delay) return;

            // Leftover time past Delay is kept; zeroing Delay makes later subtractions no-ops.
            timeCounter -= Delay;
            // 延时只有1次
            Delay = 0;

            float halfDuring = During / 2;

            // 0 -> 1 -> 0
            float t = timeCounter % During / halfDuring;
            // t runs from 0 to 2 over one period and is folded back into 0..1. Example: During 4
            // and timeCounter 3 give 1.5, folded to 0.5, so cactusHeight 64 yields height 16 + 24
            // = 40.
            if (t >= 1) t = Math.Abs(2 - t);

            var height = minHeight + Mathf.Lerp(0, cactusHeight - minHeight, t); 

            UpdateHeight(height);

            // Resetting to 0 instead of subtracting During drops whatever time overshot the
            // period.
            if (timeCounter > During) timeCounter = 0;
        }

        public override void OnHurtTarget(Entity entity)
        {
            
        }

        /// <summary>
        /// Reports itself as not hittable, and OnHitByAttack is left empty.
        /// </summary>
        public override bool CouldBeHited => false;

        protected override void OnHitByAttack(AttackBox attackBox)
        {
        }
    }
}
