/*
 * Base class for scene items. It creates its own SpriteAnimator, uses the entity's Actor for
 * movement, and can be hidden and later brought back with an appear effect. Movement scales Speed
 * by Time.TimeScale, and any collision stops the item on both axes.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public abstract class CatHeroItem : Component, IHideble
    {
        public Vector2 Speed;
        protected SpriteAnimator animator;
        public Actor Physics => physics;

        protected Actor physics;

        public override void Initialize()
        {
            animator = new SpriteAnimator();
            animator.OnAnimationCompletedEvent += OnAnimEnd;
            Entity.AddComponent(animator);
            // The default layer is set before OnInit; OverrideRenderLayer runs last so subclasses
            // can replace it.
            animator.RenderLayer = -20;
            OnInit();

            OverrideRenderLayer();
        }

        protected abstract void OnInit();

        public override void OnAddedToEntity()
        {
            physics = Entity.GetComponent<Actor>();
            // Items flagged IsHide start hidden as soon as they join an entity.
            if (IsHide)
                Hide();
            OnAdd();
        }

        protected abstract void OnAdd();

        protected virtual void OverrideRenderLayer()
        {

        }

        protected virtual void OnAnimEnd(string animName)
        { }

        protected virtual void ApplyMovement()
        {
            // For example, Speed.X 4 at TimeScale 0.5 moves 2 pixels this frame.
            physics.MoveX(Speed.X * Time.TimeScale, OnCollideX);
            physics.MoveY(Speed.Y * Time.TimeScale, OnCollideY);
        }

        protected virtual void OnCollideX(Actor.CollideData data)
        {
            // A hit on either axis stops both axes and drops the sub-pixel remainders.
            Speed.X = 0;
            Speed.Y = 0;
            physics.ZeroRemainderX();
            physics.ZeroRemainderY();
        }

        protected virtual void OnCollideY(Actor.CollideData data)
        {
            Speed.X = 0;
            Speed.Y = 0;
            physics.ZeroRemainderX();
            physics.ZeroRemainderY();
        }

        protected void SnapToFloor()
        {
            Insist.IsNotNull(physics);

            // Tries downward moves of 1 to 127 and stops at the first one that reports a
            // collision; if none does, the item stays where the last move left it.
            for (var i = 1; i < 128; i++)
            {
                if (physics.MoveY(i))
                {
                    return;
                }
            }
        }

        public bool IsHide { get; set; }
        protected bool IsHiding { get; private set; } = false;
        public void Hide()
        {
            // Disables physics (when present) and the animator together.
            IsHiding = true;
            if (Physics != null)
                Physics.Enabled = false;
            animator.Enabled = false;
        }

        public void Appear()
        {
            SoundUtils.PlaySfx("enemy_fire_bullet", true);
            // The effect spawns at the collider centre when physics exists, otherwise at the
            // transform position; everything is re-enabled only in the callback when the effect
            // finishes.
            Vector2 appearPos = Physics != null ? Physics.Collider.Bounds.Center : this.Transform.Position;
            EntityUtils.CreateAppearEntity(appearPos, () =>
            {
                IsHiding = false;

                if (Physics != null)
                    Physics.Enabled = true;
                animator.Enabled = true;
                OnAppear();
            });
        }

        protected virtual void OnAppear()
        { }
    }
}
