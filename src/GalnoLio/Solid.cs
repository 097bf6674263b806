/*
 * Moving solid that works at sub-pixel precision. Move adds to a fractional remainder and moves
 * the entity only by the rounded whole pixels, one axis at a time, X before Y. During each axis
 * step every Actor in the scene is either pushed out of the solid, with its Squish passed along,
 * or carried by the same amount if it was riding before the move. ExactPosition adds the remainder
 * to the entity position, which lets MoveTo aim at fractional targets.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;
using GalnoLio.Effect;

namespace GalnoLio
{
    public class Solid : Component
    {
        protected Collider collider;
        /// <summary>
        /// Fetched on first read if read before OnAddedToEntity.
        /// </summary>
        public Collider Collider => collider ?? (collider = Entity.GetComponent<Collider>());

        public Vector2 ExactPosition => Entity.Position + remainder;

        public override void OnAddedToEntity()
        {
            collider = Entity.GetComponent<Collider>();

        }

        // 寻找停靠该实体的Actor
        public List<Actor> FindRiders()
        {
            var riders = new List<Actor>();
            var allActors = Entity.Scene.FindComponentsOfType<Actor>();
            foreach (var actor in allActors)
            {
                if (actor.IsRiding(this))
                {
                    riders.Add(actor);
                }
            }
            return riders;
        }

        protected Vector2 remainder;



        public void Move(Vector2 amount)
        {
            remainder += amount;
            // Example: moving by 0.3 per call moves nothing the first time. On the second call the
            // remainder 0.6 rounds to 1, one pixel is moved and remainder.X becomes -0.4. When the
            // collider is disabled, MoveExact does nothing, so the remainder keeps growing.
            var move = Vector2.Round(remainder);
            var roundedAmount = move.ToPoint();
            MoveExact(roundedAmount);
        }

        public void MoveTo(Vector2 pos)
        {
            Move(pos - ExactPosition);
        }
        private void MoveExact(Point amount)
        {
            if (amount != Point.Zero)
            {
                var moveableActors = Core.Scene.FindComponentsOfType<Actor>();
                if (Collider.Enabled)
                {
                    // Riders are found once, before either axis moves, so an actor carried on X is
                    // still carried on Y.
                    var riders = FindRiders();

                    int moveX = amount.X;
                    int moveY = amount.Y;

                    if (moveX != 0)
                    {
                        remainder.X -= moveX;
                        Vector2 moverMove = new Vector2(moveX, 0);

                        Entity.Position += moverMove;
                        // Kept disabled while actors are moved, so their moves do not collide with
                        // this solid itself; it is turned back on after both axes.
                        Collider.Enabled = false;

                        if (moveX > 0)
                        {
                            foreach (var actor in moveableActors)
                            {
                                // Every direction tests plain overlap after the move.
                                if (Collider.Overlaps(actor.Collider))
                                {
                                    // An overlapping actor is pushed by the gap to the solid's
                                    // right edge; for example, a solid right edge at 110 and an
                                    // actor left edge at 108 move the actor 2 pixels right.
                                    actor.MoveX(Collider.Bounds.Right - actor.Collider.Bounds.Left, actor.Squish);
                                }
                                else if (riders.Contains(actor))
                                {
                                    // An actor that is not overlapped but was riding before the
                                    // move is carried by the same pixel count.
                                    actor.MoveX(amount.X);
                                }
                            }
                        }
                        else
                        {
                            foreach (var actor in moveableActors)
                            {
                                if (Collider.Overlaps(actor.Collider))
                                {
                                    actor.MoveX(Collider.Bounds.Left - actor.Collider.Bounds.Right, actor.Squish);
                                }
                                else if (riders.Contains(actor))
                                {
                                    actor.MoveX(moveX);
                                }
                            }
                        }
                    }

                    if (moveY != 0)
                    {
                        // Y repeats the X steps with the Bottom and Top edges; a positive moveY
                        // moves the entity down in screen coordinates.
                        remainder.Y -= moveY;
                        Vector2 moverMove = new Vector2(0, moveY);
                        Entity.Position += moverMove;
                        Collider.Enabled = false;

                        if (moveY > 0)
                        {
                            foreach (var actor in moveableActors)
                            {
                                if (Collider.Overlaps(actor.Collider))
                                {
                                    actor.MoveY(Collider.Bounds.Bottom - actor.Collider.Bounds.Top, actor.Squish);
                                }
                                else if (riders.Contains(actor))
                                {
                                    actor.MoveY(moveY);
                                }
                            }
                        }
                        else
                        {
                            foreach (var actor in moveableActors)
                            {
                                if (Collider.Overlaps(actor.Collider))
                                {
                                    actor.MoveY(Collider.Bounds.Top - actor.Collider.Bounds.Bottom, actor.Squish);
                                }
                                else if (riders.Contains(actor))
                                {
                                    actor.MoveY(moveY);
                                }
                            }
                        }
                    }
                    Collider.Enabled = true;
                   
                }
            }
        }
    }
}
