/*
 * Defines an enemy projectile that flies toward the hero and explodes on any collision. OnAdd puts
 * it on the enemy-weapon layer, colliding only with the hero, plays "Idle" and calls the
 * subclass's InitData. Each Update runs the subclass hook, mirrors the sprite from Facing and
 * moves unless frozen. Collisions on either axis notify hittable components on the struck entity
 * and then explode the bullet.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;
using System;
using System.Collections.Generic;

namespace QualeLia {
public abstract class Bullet : CatHeroItem, IUpdatable, IHurtable, IHitabled {
    public int Facing;
    public int MoveSpeed = 80;
    /// <summary>
    /// Reused and cleared before each lookup so collisions do not allocate a new list.
    /// </summary>
    protected List<IHitabled> hitableds = new List<IHitabled>();

    public Bullet(int facing) {
        Facing = facing;
    }

    protected override void OnInit() {
        this.HurtEnable = true;
        // Subclasses must register an "Idle" clip here because OnAdd plays it.
        InitAnimator();
    }

    protected override void OnAdd() {
        Flags.SetFlagExclusive(ref Physics.Collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.EnemyWeapon));
        Flags.SetFlagExclusive(ref Physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));

        animator.Play("Idle");

        InitData();
    }

    private void UpdateFlipX() {
        // Only Facing 1 and -1 change the flip; any other value leaves FlipX as it was.
        if(Facing == 1) animator.FlipX = false;
        if(Facing == -1) animator.FlipX = true;
    }

    protected abstract void InitAnimator();

    protected abstract void InitData();
    public abstract bool CouldBeHited { get; }
    public abstract void OnHit(Entity entity);

    /// <summary>
    /// Seconds during which movement is skipped. The frame that brings it to or below zero still
    /// does not move, for example 0.2 needs 12 frames at 60 fps.
    /// </summary>
    public float FreezeTime { get; set; }

    public event Action OnExplodeEvent;

    protected virtual void UpdateLogic() {}

    public void Update() {
        UpdateLogic();

        UpdateFlipX();

        if(FreezeTime <= 0) {
            ApplyMovement();
        } else {
            FreezeTime -= Time.DeltaTime;
        }
    }

    protected override void OnCollideX(Actor.CollideData data) {
        base.OnCollideX(data);

        // A null entity, such as a wall hit, skips the notifications but still explodes the bullet
        // below.
        if(data.Entity != null) {
            hitableds.Clear();
            data.Entity.GetComponents<IHitabled>(hitableds);
            if(hitableds.Count > 0) {
                foreach(var hitabled in hitableds) {
                    // Each hittable component decides through CouldBeHited whether it takes the
                    // hit.
                    if(hitabled.CouldBeHited) hitabled.OnHit(Entity);
                }
            }
        }

        Explode();
    }

    protected override void OnCollideY(Actor.CollideData data) {
        base.OnCollideY(data);

        if(data.Entity != null) {
            hitableds.Clear();
            data.Entity.GetComponents<IHitabled>(hitableds);
            if(hitableds.Count > 0) {
                foreach(var hitabled in hitableds) {
                    if(hitabled.CouldBeHited) hitabled.OnHit(Entity);
                }
            }
        }

        Explode();
    }

    private void Explode() {
        PlaySoundInsideCamera("block_explode");
        // Listeners hear the event before the effect spawns and the entity is destroyed.
        OnExplodeEvent?.Invoke();
        GenerateExplosionEffect();
        Entity.Destroy();
    }

    private void PlaySoundInsideCamera(string sfxName) {
        var pos = Transform.Position;
        // The sound plays only if the bullet's position lies inside the camera bounds, so
        // off-screen explosions stay silent.
        if(Core.Scene.Camera.Bounds.Contains(pos)) {
            SoundUtils.PlaySfx(sfxName);
        }
    }

    protected virtual void GenerateExplosionEffect() {
        EntityUtils.CreateSmallExplosion(Transform.Position, (int)RenderLayer.Effect);
    }

    public bool HurtEnable { get; set; }
    public void OnHurtTarget(Entity entity) {
    }
}
}
