/*
 * Makes an explosion entity harmful only during part of its animation. Update enables the entity's
 * collider and runs the trigger helper while the sprite animator shows frames 2 through 6
 * inclusive. It disables the collider on every other frame, so overlaps before and after that
 * window are ignored.
 */
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Tiled;
using Nez.Textures;
using GalnoLio;

namespace QualeLia {
public class BombExplosion : Component, IUpdatable, IHurtable {
    public bool HurtEnable { get; set; }
    private ColliderTriggerHelper triggerHelper;
    private Collider collider;
    private SpriteAnimator animator;
    private int lastFrame;
    private bool isEffected = true;
    public override void OnAddedToEntity() {
        HurtEnable = true;
        isEffected = false;

        triggerHelper = new ColliderTriggerHelper(Entity);
        animator = Entity.GetComponent<SpriteAnimator>();
        collider = Entity.GetComponent<Collider>();
        lastFrame = -1;
    }

    public void OnHurtTarget(Entity entity) {
    }

    public void Update() {
        // The frame indices come from the animator on the same entity, which OnAddedToEntity looks
        // up, so the entity must already carry a SpriteAnimator and a Collider.
        if(animator.CurrentFrame >= 2 && animator.CurrentFrame <= 6) {
            collider.Enabled = true;
            triggerHelper.Update();
        } else {
            collider.Enabled = false;
        }
    }
}
}
