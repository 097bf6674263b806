/*
 * Defines a breakable crate that loops an idle animation and, on its first hit, spawns a 32 by 32
 * breaking effect and destroys itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio.Utils;

namespace QualeLia {
public class Crate : CatHeroHitItem {
    protected override void OnInit() {
        var size = 16;
        var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("crate_idle"), size, size);

        animator.AddAnimation("Idle", idleSprites.ToArray(), 10f);
    }

    protected override void OnAdd() {
        animator.Play("Idle");
    }

    protected override void OnHitStart(Entity entity) {
        // There is no health count: every hit that reaches OnHitStart breaks the crate at once.
        EntityUtils.CreateEffect(ContentUtils.UrlFromItems("crate_breaking"), 32, 32, Transform.Position, 16);
        Entity.Destroy();
    }
}
}
