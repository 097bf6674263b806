/*
 * Defines a collectible coin that can start hidden and that staggers its idle animation among
 * coins. A static counter cycles 1, 2, 0 as coins initialise, giving idle start delays of 0.5, 1.0
 * and 0 seconds. A hidden coin's collider stays off until OnAppear. Picking it up spawns an
 * effect, plays a sound and destroys it.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia {
public class Coin : CatHeroItem, IPickable, IUpdatable {
    private Collider collider;

    /// <summary>
    /// Shared by every coin, so the stagger depends on creation order across the whole game, not
    /// per level.
    /// </summary>
    private static int count = 0;
    private float delayTime = 0;
    public Coin(bool isHide) {
        this.IsHide = isHide;
    }

    protected override void OnInit() {
        count++;
        count %= 3;

        var size = 8;
        var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("coin_static_idle"), size, size);

        var fps = 10;
        // A coin whose delay is zero plays Idle on its first Update.
        this.delayTime = 0.5f * count;
        animator.AddAnimation("Idle", idleSprites.ToArray(), fps);
    }

    protected override void OnAdd() {
        collider = Entity.GetComponent<Collider>();
        // Collider is fetched in OnAdd, so OnAppear must come after the coin is added.
        if(IsHide) collider.Enabled = false;
    }

    public void OnPickUp() {
        EntityUtils.CreateEffect(ContentUtils.UrlFromEffect("coin_collect"), 16, 16, Transform.Position, 16);
        SoundUtils.PlaySfx("pickup", false);
        Entity.Destroy();
    }

    protected override void OnAppear() {
        collider.Enabled = true;
    }

    public void Update() {
        // The check stops once delayTime goes negative, so Idle is started only once.
        if(delayTime >= 0) {
            delayTime -= Time.DeltaTime;
            if(delayTime < 0) animator.Play("Idle");
        }
    }
}
}
