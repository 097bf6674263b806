/*
 * Defines a stone hazard that appears, falls onto the hero's layer and explodes on a vertical
 * collision. OnAdd sets the layers and plays "Appear" once. Its end starts the fall at 20 pixels
 * per second. Update adds gravity each frame and moves the stone, passing OnCollideY so a vertical
 * hit notifies any hittable components, destroys the stone and spawns a big explosion with a
 * sound.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia {
public class FallingStone : CatHeroItem, IUpdatable, IHurtable {
    public int MoveSpeed = 20;
    /// <summary>
    /// Added once per update rather than scaled by DeltaTime, so the fall speeds up per frame:
    /// after 10 frames Speed.Y is 20 + 50 = 70.
    /// </summary>
    private float gravity = 5;

    private bool isFalling;
    private bool lastOnGround;
    private List<IHitabled> hitableds = new List<IHitabled>();

    protected override void OnInit() {
        HurtEnable = true;

        var size = 32;
        var appearSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("falling_stone_appear"), size, size);
        var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("falling_stone_idle"), size, size);

        animator.AddAnimation("Appear", appearSprites.ToArray(), 16);
        animator.AddAnimation("Idle", idleSprites.ToArray(), 10f);

        animator.RenderLayer = -40;
    }

    protected override void OnAdd() {
        Flags.SetFlagExclusive(ref physics.Collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.EnemyWeapon));
        Flags.SetFlagExclusive(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));

        isFalling = false;
        animator.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
    }

    protected override void OnAnimEnd(string animName) {
        if(animName.Equals("Appear")) {
            StartFalling();
        }
    }

    private void StartFalling() {
        isFalling = true;
        Speed.Y = MoveSpeed;
    }

    public void Update() {
        // The stone stays still until the appear animation has ended.
        if(!isFalling) return;

        var isOnGround = this.physics.GroundCheck();

        // Speed is zeroed only on the frame the stone first becomes grounded; later grounded
        // frames add gravity again.
        if(!lastOnGround & isOnGround) {
            this.Speed.X = 0;
            this.Speed.Y = 0;
        } else {
            this.Speed.Y += this.gravity;
        }

        physics.MoveX(this.Speed.X * Time.DeltaTime);
        physics.MoveY(this.Speed.Y * Time.DeltaTime, OnCollideY);

        lastOnGround = isOnGround;
    }

    protected override void OnCollideY(Actor.CollideData data) {
        base.OnCollideY(data);

        // The null-conditional check means a collision without data or without an entity still
        // destroys the stone.
        if(data?.Entity != null) {
            hitableds.Clear();
            data.Entity.GetComponents<IHitabled>(hitableds);
            if(hitableds.Count > 0) {
                foreach(var hitabled in hitableds) {
                    if(hitabled.CouldBeHited) hitabled.OnHit(Entity);
                }
            }
        }

        Entity.Destroy();
        EntityUtils.CreateBigExplosion(Transform.Position, (int)RenderLayer.Effect);
        SoundUtils.PlaySfx("block_explode");
    }

    public bool HurtEnable { get; set; }
    public void OnHurtTarget(Entity entity) {
    }
}
}
