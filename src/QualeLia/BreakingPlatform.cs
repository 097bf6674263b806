/*
 * Runs a platform that breaks after the player rides it for a while and rebuilds itself later.
 * Update counts down from 5 on each frame the player rides the jump-through. At zero,
 * StartDisappear plays the breaking animation and arms the reborn timer. The animation-end handler
 * then disables the jump-through and hides the sprite. The timer calls StartReborn, whose "Appear"
 * clip ends in RebornComplete, which restores collision and the counter.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia {
public class BreakingPlatform : Component, IUpdatable, IReborn {
    private SpriteAnimator animator;
    private JumpThru jumpThru;
    private bool isDisappearing;
    /// <summary>
    /// Counts update frames, not seconds, and is decremented only on riding frames without being
    /// reset when the player steps off, so riding frames add up across visits.
    /// </summary>
    private int ridingCounter;
    /// <summary>
    /// Seconds given to the reborn timer when breaking starts, not when the platform vanishes.
    /// </summary>
    private float rebornTime = 3f;
    private SuperTimer rebornTimer;

    public override void Initialize() {
        this.jumpThru = Entity.GetComponent<JumpThru>();

        animator = Entity.AddComponent(new SpriteAnimator());

        var size = 16;
        var appearSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("breaking_platform_appear"), size, size);
        var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("breaking_platform_idle"), size, size);
        var disappearPreSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("breaking_platform_breaking"), size, size);
        var disappearSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("breaking_platform_disappear"), size, size);

        animator.AddAnimation("Appear", appearSprites.ToArray(), 10f);
        animator.AddAnimation("Idle", idleSprites.ToArray(), 10f);
        animator.AddAnimation("DisappearPre", disappearPreSprites.ToArray(), 4f);
        animator.AddAnimation("Disappear", disappearSprites.ToArray(), 10f);

        animator.RenderLayer = -20;

        animator.OnAnimationCompletedEvent += OnAnimEnd;
        // The timer component invokes StartReborn, which restarts the platform's appear sequence.
        this.rebornTimer = new SuperTimer(StartReborn);
        Entity.AddComponent(this.rebornTimer);
    }

    public override void OnAddedToEntity() {
        animator.Play("Idle");
        isDisappearing = false;
        ridingCounter = 5;
    }

    private void OnAnimEnd(string animName) {
        switch(animName) {
            case "Appear": {
                RebornComplete();
            }
            break;
            case "DisappearPre": {
                // The platform stays solid for the whole breaking clip, played at 4 fps, and stops
                // carrying the player only when that clip finishes.
                this.jumpThru.Enabled = false;
                animator.Play("Disappear", SpriteAnimator.LoopMode.ClampForever);
            }
            break;
            case "Disappear": {
                this.jumpThru.Enabled = false;
                // Turning off the animator hides the platform until StartReborn turns it back on.
                animator.Enabled = false;
            }
            break;
        }
    }

    public void StartReborn() {
        animator.Enabled = true;
        animator.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
        SoundUtils.PlaySfx("block_appear");
    }

    public void RebornComplete() {
        this.jumpThru.Enabled = true;
        animator.Play("Idle");
        // isDisappearing stays true from StartDisappear until here, so Update ignores the rider
        // for the whole break and rebuild.
        isDisappearing = false;
        ridingCounter = 5;
    }

    private void StartDisappear() {
        isDisappearing = true;
        animator.Play("DisappearPre", SpriteAnimator.LoopMode.ClampForever);
        SoundUtils.PlaySfx("touch_box");
        this.rebornTimer.Value = rebornTime;
    }

    public void Update() {
        if(isDisappearing) return;

        var hero = GameScene.Player;
        // With no player in the scene the platform never counts down.
        if(hero == null) return;
        bool onPlatform = hero.IsRiding(this.jumpThru);
        if(onPlatform) {
            if(ridingCounter > 0) {
                ridingCounter--;
                if(ridingCounter <= 0) {
                    StartDisappear();
                }
            }
        } 
    }
}
}
