/*
 * Drives a thrown bomb that flies, falls under gravity and explodes after a shine animation. OnAdd
 * puts it on a non-interacting physics layer that collides with nothing and launches it
 * horizontally. Update moves it each frame. While it is grounded, Update zeroes its speed and
 * calls the subclass's LandingOnFloor on every grounded frame. A subclass moves it on through
 * ChangeState. Shine plays once and clamps, its end triggers Explosion, and Explosion hands a
 * point 12 pixels above the bomb to CreateExplosion and destroys the entity.
 */
using Microsoft.Xna.Framework;
using Nez;
using GalnoLio.Utils;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;

namespace QualeLia {
public abstract class Bomb : CatHeroItem, IUpdatable {
    public enum State {
        None = 0,
        Fly,
        Shine,
        Explosion
    }

    public readonly int Facing;

    /// <summary>
    /// Horizontal launch speed in pixels per second, multiplied by Facing in StartFly.
    /// </summary>
    public int MoveSpeedX = 80;
    public int MoveSpeedY = 0;
    /// <summary>
    /// Downward acceleration in pixels per second squared: after half a second of falling from
    /// MoveSpeedY 0, Speed.Y is 150.
    /// </summary>
    private float gravity = 300;

    private State currentState;

    protected abstract void CreateExplosion(Vector2 position);
    protected abstract void LandingOnFloor();

    public Bomb(int facing) {
        Facing = facing;
    }

    protected override void OnInit() {
        int size = 8;
        var flyingSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/bomb_fly"), size, size);
        var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/bomb_on_ground"), size, size);

        // The "Idle" clip plays the flying frames and "Shine" plays the on-ground frames;
        // ChangeState and OnAnimEnd refer to these clip names.
        animator.AddAnimation("Idle", flyingSprites.ToArray(), 10f);
        animator.AddAnimation("Shine", idleSprites.ToArray(), 10f);
    }

    protected override void OverrideRenderLayer() {
        animator.RenderLayer = -40;
    }

    protected override void OnAdd() {
        Flags.SetFlagExclusive(ref physics.Collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.UnInteractItem));
        Flags.SetFlagExclusive(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.None));

        animator.Play("Idle");

        StartFly();
    }

    protected override void OnAnimEnd(string animName) {
        switch(animName) {
            case "Shine": {
                ChangeState(State.Explosion);
            }
            break;
        }
    }

    private void StartFly() {
        currentState = State.Fly;
        Speed.X = Facing * MoveSpeedX;
        Speed.Y = MoveSpeedY;
        SoundUtils.PlaySfx("enemy_fire_bullet");
    }

    protected void ChangeState(State state) {
        // Requesting the current state does nothing, so LandingOnFloor can ask for Shine on every
        // grounded frame without restarting the animation.
        if(currentState.Equals(state)) return;
        currentState = state;
        if(state == State.Shine) {
            // ClampForever holds the last frame, and the completion reaches OnAnimEnd, which turns
            // Shine into Explosion.
            animator.Play("Shine", SpriteAnimator.LoopMode.ClampForever);
        } else if(state == State.Explosion) {
            var explodePos = Transform.Position + new Vector2(0, -12);
            CreateExplosion(explodePos);
            Entity.Destroy();
        }
    }

    public void Update() {
        bool isOnGround = physics.GroundCheck();

        // Speed is zeroed rather than gravity skipped, so a bomb that lands stops at once and
        // stays still while grounded.
        if(isOnGround) {
            Speed.X = 0;
            Speed.Y = 0;
            LandingOnFloor();
        } else {
            Speed.Y += this.gravity * Time.DeltaTime;
        }

        physics.MoveX(this.Speed.X * Time.DeltaTime);
        physics.MoveY(this.Speed.Y * Time.DeltaTime);
    }
}
}
