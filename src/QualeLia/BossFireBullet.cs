/*
 * Defines a boss projectile that can be batted back and forth. Odd-numbered returns speed it up by
 * 5% and aim it at enemies. Even-numbered returns pause it for 0.1 seconds and aim it back at the
 * hero. Facing flips on every return, and UpdateLogic turns Facing and ReturnSpeed into the
 * horizontal speed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia {
public class BossFireBullet : ReturnBullet {
    /// <summary>
    /// Return speed in pixels per second, scaled to a per-frame step in UpdateLogic; it grows on
    /// each odd return, so 160 becomes 168 after the first.
    /// </summary>
    public float ReturnSpeed = 160;
    public int ReturnCount { get { return returnCount; } }

    private int returnCount = 0;
    private bool isReturnPause = false;
    private float delayCounter = 0f;

    public BossFireBullet(int facing) : base(facing) {
    }

    protected override void InitAnimator() {
        int size = 32;
        var runSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_rock"), size, size); 

        animator.AddAnimation("Idle", runSprites.ToArray(), 10f);

        animator.RenderLayer = (int)RenderLayer.Bullet;
    }

    protected override void InitData() {
        returnCount = 0;
        var deltaTime = 1f/60;
        // Speed is a per-frame step that assumes 60 frames per second: MoveSpeed 80 with Facing 1
        // gives about 1.33 pixels.
        this.Speed = new Vector2(Facing * MoveSpeed  * deltaTime, 0);
        Transform.Scale = Vector2.One * 2;
    }

    public override bool CouldBeHited { 
        get => true;
    }

    /// <summary>
    /// The entity that struck the bullet gets its AttackBox notified with this bullet, if it has
    /// one, before the time pause and the turn-around.
    /// </summary>
    public override void OnHit(Entity entity) {
        var attackBox = entity.GetComponent<AttackBox>();
        attackBox?.OnAttackTarget(Entity);
        var timeService = Core.GetGlobalManager<TimeService>();
        timeService.PauseTime(0.1f, 0.2f, null);
        // Any leftover pause is cleared before StartReturn, which sets it again on even returns.
        this.isReturnPause = false;
        StartReturn();
    }

    public override void StartReturn() {
        returnCount++;
        // For example, the first hit makes returnCount 1, which gives a faster bullet that hits
        // enemies. The next return makes it 2, which gives a 0.1 second stop and a bullet that
        // hits the hero again.
        if(returnCount % 2 == 1) {
            ReturnSpeed *= 1.05f;
            Flags.SetFlagExclusive(ref Physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
        } else {
            isReturnPause = true;
            delayCounter = 0.1f;
            Flags.SetFlagExclusive(ref Physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
        }
        Facing = -1 * Facing;
    }

    protected override void UpdateLogic() {
        // The pause ends only once the counter drops below zero, so a pause lasts at least 0.1
        // seconds of frame time.
        if(isReturnPause && delayCounter > 0) {
            delayCounter -= Time.DeltaTime;
            if(delayCounter < 0) {
                isReturnPause = false;
            }
        }

        if(this.isReturnPause) {
            Speed.X = 0;
        } else {
            var deltaTime = 1f/60;
            // Speed.X is recomputed from ReturnSpeed on every unpaused call, so it replaces the
            // speed that InitData set from MoveSpeed.
            Speed.X = Facing * ReturnSpeed * deltaTime;
        }
    }

    protected override void GenerateExplosionEffect() {
        EntityUtils.CreateBigExplosion(Transform.Position, (int)RenderLayer.Effect);
    }
}
}
