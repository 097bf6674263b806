/*
 * Static spike hazard with a 16-pixel idle animation. It marks itself able to hurt on init and
 * calls ResetHited at the start of every hit.
 */
using Microsoft.Xna.Framework.Graphics;
using Nez.Textures;
using GalnoLio;

namespace QualeLia
{
    public class Spike : CatHeroHitItem,IHurtable
    {
        public bool HurtEnable { get; set; }

        protected override void OnInit()
        {
            HurtEnable = true;

            var sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("spike"), 16, 16);
            animator.AddAnimation("Idle", sprites.ToArray());
        }

        public void OnHurtTarget(Nez.Entity entity)
        {

        }

        protected override void OnHitStart(Nez.Entity entity)
        {
            ResetHited();
        }

        protected override void OnAdd()
        {
            animator.Play("Idle");
        }
    }
}
