/*
 * One-way platform component that moves in whole-pixel steps and carries the Actors riding it.
 * Move stores sub-pixel amounts in remainder and passes rounded steps to MoveExact. MoveExact
 * moves the riders while the platform's collider is switched off, then shifts the entity.
 */
using Microsoft.Xna.Framework;
using Nez;
using System.Collections.Generic;

namespace GalnoLio
{
    public class JumpThru : Component
    {
        protected Collider collider;
        private Vector2 remainder;

        /// <summary>
        /// Fetched lazily if still null; MoveExact reads the field directly and relies on
        /// OnAddedToEntity or this property having set it.
        /// </summary>
        public Collider Collider => collider  ?? (collider = Entity.GetComponent<Collider>());

        public Vector2 ExactPosition => Entity.Position + remainder;

        // 返回所有站在平台上的Actor组件列表
        public List<Actor> FindRiders()
        {
            List<Actor> entities = new List<Actor>();

            List<Actor> targets = Entity.Scene.FindComponentsOfType<Actor>();
            foreach (var component in targets)
            {
                if(component.IsRiding(this))
                {
                    entities.Add(component);
                }
            }

            return entities;
        }

        public override void OnAddedToEntity()
        {
            collider = Entity.GetComponent<Collider>();
        }

        public void Move(Vector2 amount)
        {
            // Example: three calls with (0.4, 0) give 0.4 (no move), then 0.8 (move 1, remainder
            // -0.2), then 0.2 (no move).
            remainder += amount;
            // The whole pixels applied here leave remainder, so only the fraction carries over.
            Vector2 move = Vector2.Round(remainder);
            remainder -= move;
            Point moveAmount = move.ToPoint();
            MoveExact(moveAmount);
        }

        public void MoveTo(Vector2 pos)
        {
            Move(pos - ExactPosition);
        }

        private void MoveExact(Point amount)
        {
            if (amount != Point.Zero)
            {
                if (collider.Enabled)
                {
                    var riders = FindRiders();
                    if (riders.Count > 0)
                    {
                        // While the collider is disabled, HitBox checks against this platform
                        // return false, so checks made during the riders' moves do not see it.
                        collider.Enabled = false;
                        foreach (Actor actor in riders)
                        {
                            actor.MoveExactX(amount.X, null);
                            actor.MoveExactY(amount.Y, null);
                        }
                        collider.Enabled = true;
                    }
                }
            }
            Entity.Position += amount.ToVector2();
        }
    }
}
