/*
 * A breakable vase with a 16-pixel idle animation. When a hit starts, it spawns a breaking effect
 * at its position and destroys its entity.
 */
using Microsoft.Xna.Framework.Graphics;
using Nez.Sprites;
using Nez.Systems;
using Nez.Textures;
using GalnoLio.Utils;

namespace QualeLia
{
    public class Vase : CatHeroHitItem
    {
        protected override void OnInit()
        {
            int column = 16; 

            var sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Items/vase_idle"), column, column);
            animator.AddAnimation("Idle", sprites.ToArray());
        }

        protected override void OnAdd()
        {
            animator.Play("Idle");
        }

        protected override void OnHitStart(Nez.Entity entity)
        {
            EntityUtils.CreateEffect("Items/vase_breaking", 16, 16, Transform.Position);
            Entity.Destroy();
        }
    }
}
