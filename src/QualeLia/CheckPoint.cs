/*
 * Defines checkpoints that unlock once when hit. BaseCheckPoint starts on "Lock", and its first
 * hit plays "Unlocking", then loops "Unlock", plays a sound and calls the subclass's OnUnlock.
 * DoorCheckPoint sends a ball sprite from the checkpoint to the scene's Door over half a second
 * and raises OnTriggerEvent when the ball arrives.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using System;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia {
public abstract class BaseCheckPoint : CatHeroHitItem {
    protected bool isUnlock = false;
    public bool IsUnlock { get { return isUnlock; } }

    public event Action OnTriggerEvent;

    protected abstract void OnUnlock();

    protected override void OnInit() {
        isUnlock = false;
        var size = 24;
        var lockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("checkpoint_lock"), size, size);
        var unlockingSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("checkpoint_unlocking"), size, size);
        var unlockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("checkpoint_unlock"), size, size);

        animator.AddAnimation("Lock", lockSprites.ToArray(), 10f);
        animator.AddAnimation("Unlocking", unlockingSprites.ToArray(), 10f);
        animator.AddAnimation("Unlock", unlockSprites.ToArray(), 10f);
    }

    protected override void OnAnimEnd(string animName) {
        switch(animName) {
            case "Unlocking": {
                animator.Play("Unlock");
            }
            break;
        }
    }

    protected override void OnAdd() {
        animator.Play("Lock");
    }

    protected override void OnHitStart(Entity entity) {
        // Hits are switched off before the unlock check, so the checkpoint takes no further hits
        // after the first.
        couldBeHited = false;
        if(isUnlock) return;
        isUnlock = true;
        animator.Play("Unlocking", SpriteAnimator.LoopMode.ClampForever);
        SoundUtils.PlaySfx("open_door");
        // OnUnlock runs only on the first hit.
        OnUnlock();
    }

    protected void TriggerEvent() {
        OnTriggerEvent?.Invoke();
    }
}

public class DoorCheckPoint : BaseCheckPoint {
    protected override void OnUnlock() {
        var door = Core.Scene.FindComponentOfType<Door>();
        // Without a Door in the scene no ball flies and OnTriggerEvent is never raised.
        if(door != null) {
            var flyingBall = EntityUtils.CreateFlyingBall(ContentUtils.LoadItemTexture("checkpoint_ball"), Transform.Position, door.Transform.Position);
            flyingBall.During = 0.5f;
            flyingBall.OnFlyEndEvent += TriggerEvent;
        }
    }
}
}
