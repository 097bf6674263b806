/*
 * Defines a numbered level exit door. Its sprites are loaded by ID, so ID 3 reads "door_03_close"
 * and the other door sheets with the same prefix. The door starts closed and non-enterable. Unlock
 * plays "Appear" once and then loops "Open", while Lock returns to "Close". OnEnter destroys the
 * entering entity and plays a player-in-door animation and an effect. When that animation
 * finishes, OnEnter tells the current GameScene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia {
public class Door : CatHeroItem, IEnterable {
    public readonly int ID;

    public Door(int id) {
        ID = id;
    }

    protected override void OnInit() {
    }

    protected override void OnAdd() {
        // Animations are built in OnAdd rather than OnInit, so Unlock and Lock only work after the
        // door has been added.
        CouldEnter = false;
        var size = 24;
        var appearSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture($"door_{ID:D2}_appear"), size, size); 
        var closeSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture($"door_{ID:D2}_close"), size, size);
        var openSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture($"door_{ID:D2}_open"), size, size);

        animator.AddAnimation("Appear", appearSprites.ToArray(), 10f);
        animator.AddAnimation("Close", closeSprites.ToArray(), 10f);
        animator.AddAnimation("Open", openSprites.ToArray(), 10f);

        animator.Play("Close");
    }

    protected override void OverrideRenderLayer() {
        animator.RenderLayer = -22;
    }

    protected override void OnAnimEnd(string animName) {
        switch(animName) {
            case "Appear": {
                animator.Play("Open");
            }
            break;
        }
    }

    public void Unlock() {
        CouldEnter = true;
        animator.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
    }

    public void Lock() {
        CouldEnter = false;
        animator.Play("Close");
    }

    public bool CouldEnter { get; set; }

    /// <summary>
    /// OnEnter does not read CouldEnter itself.
    /// </summary>
    public void OnEnter(Entity other) {
        SoundUtils.PlaySfx("level_complete");
        other.Destroy();

        var spriteUrl = "Role/player_in_door";
        var spritePos = Transform.Position + new Vector2(0, 3);
        var spriteEntity = Core.Scene.CreateEntity("effect", spritePos);
        var texture = Core.Scene.Content.LoadTexture(spriteUrl);
        var frameSize = 32;
        var allSprites = Sprite.SpritesFromAtlas(texture, frameSize, frameSize);

        // The first frame is passed to the constructor so the animator has a sprite before Play
        // runs.
        var spriteAnimator = spriteEntity.AddComponent(new SpriteAnimator(allSprites[0]));

        spriteAnimator.AddAnimation("Idle", allSprites.ToArray(), 16);
        spriteAnimator.Play("Idle", Nez.Sprites.SpriteAnimator.LoopMode.ClampForever);
        spriteAnimator.RenderLayer = -50;

        var posOffset = new Vector2(0, -8);
        EntityUtils.CreateAnim(ContentUtils.LoadEffectTexture("enter_door_effect"), 32, 32, Transform.Position + posOffset, (int)RenderLayer.Effect, 10);
        spriteAnimator.OnAnimationCompletedEvent += (x) => {
            // The completion handler does nothing outside a GameScene.
            if(Core.Scene is GameScene) (Core.Scene as GameScene).OnEnterDoor();
        };
    }
}
}
