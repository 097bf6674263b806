/*
 * Debris shown when an enemy breaks apart. It draws one whole texture as a single frame and flies
 * off with launch values from ActivePartData, biased by facing. Gravity from the same data is
 * applied every frame. On its first wall or floor collision it spawns a small impact effect and
 * destroys its entity.
 */
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Textures;
using static GalnoLio.Actor;
using GalnoLio.Utils;


namespace QualeLia
{
    /// <summary>
    /// 当角色攻击敌人后，敌人碎片化的表现形式之一
    /// </summary>
    public class ActivePart : CatHeroItem, IUpdatable
    {
        private Texture2D texture2D;
        private int facing;

        private ActivePartData partData;

        public ActivePart(Texture2D texture2D, int facing, ActivePartData partData)
        {
            this.texture2D = texture2D;
            this.facing = facing;
            this.partData = partData;
        }

        protected override void OnInit()
        {
            // The frame size equals the whole texture, so the atlas yields exactly one sprite.
            var textures = Sprite.SpritesFromAtlas(texture2D, texture2D.Width, texture2D.Height);
            animator.AddAnimation("Idle", textures.ToArray(), 10);
        }


        protected override void OverrideRenderLayer()
        {
            animator.RenderLayer = (int)RenderLayer.Effect;
        }

        protected override void OnAdd()
        {
            physics.IsForceMove = true;
            Speed.Y = partData.SpeedY;
            var width = partData.Width;
            // With Width 2: facing 0 picks any X in -2..2; facing 1 picks 0..2; facing -1 negates
            // that to -2..0.
            Speed.X = facing == 0 ? Random.Range(-width, width) : facing * Random.Range(0, width);
            animator.Play("Idle");
        }


        public void Update()
        {
            var gravity = partData.Gravity;
            Speed.Y += gravity * Time.DeltaTime;
            ApplyMovement();
        }

        private void OnCollide(CollideData data)
        {
            // X and Y collisions can both arrive for the same entity. This check keeps a second
            // call from spawning another effect or destroying it twice.
            if (!Entity.IsDestroyed)
            {
                EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("particle_collide_wall_effect"), 16, 16,
                    Transform.Position, 16);
                Entity.Destroy();
            }
        }


        // 撞墙
        protected override void OnCollideX(CollideData data)
        {
            OnCollide(data);
        }

        // 触底
        protected override void OnCollideY(CollideData data)
        {
            OnCollide(data);
        }
    }
}
