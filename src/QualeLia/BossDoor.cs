/*
 * Shows a boss door with an opening animation and a hint sprite that appears while something
 * stands in its trigger. Initialize creates the animator and the hint entity, and OnAddedToEntity
 * then starts the animation. The trigger callbacks keep PlayerSteped and the hint's visibility in
 * step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia {
public class BossDoor : Component, ITriggerListener {
    public bool PlayerSteped { get; set; }

    public event Action<int, int> OnStartLevelEvent;
    public event Action OnExitLevelEvent;

    private SpriteRenderer tipInSpriteRenderer;
    private SpriteAnimator animator;

    public override void Initialize() {
        var doorWidth = 96;
        var doorHeight = 120;

        // Each frame of the door atlas is cut as a 96 by 120 pixel sprite.
        var openSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadHomeTexture("boss_door_open"), doorWidth, doorHeight); 

        // The animator is added here rather than looked up, so OnAddedToEntity can play "Open"
        // right away.
        animator = Entity.AddComponent(new SpriteAnimator());
        animator.AddAnimation("Open", openSprites.ToArray(), 10f);

        animator.RenderLayer = -20;

        AddInDoorTip();
    }

    public override void OnAddedToEntity() {
        animator.Play("Open");
    }

    private void AddInDoorTip() { 
        var texture = ContentUtils.LoadUITexture("tip_get_in_door");
        // The hint is its own scene entity placed once from the door's position at Initialize, so
        // it does not follow the door if the door moves later.
        var spriteEntity = Core.Scene.CreateEntity("tip", Transform.Position + new Vector2(-32, -48));
        tipInSpriteRenderer = spriteEntity.AddComponent(new SpriteRenderer(texture));
        tipInSpriteRenderer.RenderLayer = -100;
        // Hidden until a trigger enter shows it.
        tipInSpriteRenderer.Enabled = false;
    }

    public void ToggleInTip(bool flag) {
        tipInSpriteRenderer.Enabled = flag;
    }

    /// <summary>
    /// Any collider that enters the trigger sets the flag and shows the hint; the method does not
    /// check which entity entered.
    /// </summary>
    public void OnTriggerEnter(Collider other, Collider local) {
        PlayerSteped = true;
        ToggleInTip(true);
    }

    public void OnTriggerExit(Collider other, Collider local) {
        PlayerSteped = false;
        ToggleInTip(false);
    }
}
}
