// Stand-in for Nez (no registry serves it): the registered colliders, line casts, movers and triggers.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nez
{
    public struct RaycastHit
    {
        public Collider Collider;
        /// <summary>How far along the line the hit is, 0 to 1.</summary>
        public float Fraction;
        public float Distance;
        public Vector2 Point;
        public Vector2 Normal;
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        /// <summary>
        /// Colliders sit in a flat list here and every query walks all of them; Nez files them in a
        /// spatial hash, so its UpdateCollider has to re-file a collider after it moves, while the
        /// one here does nothing.
        /// </summary>
        static readonly List<Collider> _colliders = new List<Collider>();

        public static void Reset()
        {
            foreach (var collider in _colliders)
                collider.IsColliderRegistered = false;
            _colliders.Clear();
        }

        public static void AddCollider(Collider collider)
        {
            if (collider.IsColliderRegistered)
                return;
            collider.IsColliderRegistered = true;
            _colliders.Add(collider);
        }

        public static void RemoveCollider(Collider collider)
        {
            if (!collider.IsColliderRegistered)
                return;
            collider.IsColliderRegistered = false;
            _colliders.Remove(collider);
        }

        /// <summary>Colliders here are found by their current bounds, so a move needs no update.</summary>
        public static void UpdateCollider(Collider collider)
        {
        }

        /// <summary>The registered colliders on the layers of the mask whose bounds meet the rectangle, less the given one.</summary>
        public static List<Collider> BoxcastBroadphaseExcludingSelf(Collider self, RectangleF bounds, int layerMask = AllLayers)
        {
            var list = new List<Collider>();
            foreach (var collider in _colliders)
                if (collider != self && Flags.IsFlagSet(layerMask, collider.PhysicsLayer) && bounds.Intersects(collider.Bounds))
                    list.Add(collider);
            return list;
        }

        public static RaycastHit Linecast(Vector2 start, Vector2 end, int layerMask = AllLayers)
        {
            var hits = new RaycastHit[1];
            LinecastAll(start, end, hits, layerMask);
            return hits[0];
        }

        /// <summary>
        /// Fills hits, nearest first, with the colliders the line from start to end passes
        /// through; colliders holding the start point are left out. Returns how many were found.
        /// </summary>
        public static int LinecastAll(Vector2 start, Vector2 end, RaycastHit[] hits, int layerMask = AllLayers)
        {
            var found = new List<RaycastHit>();
            var direction = end - start;
            foreach (var collider in _colliders)
            {
                // Trigger colliders are hit here as well; Nez skips them unless its
                // Physics.RaycastsHitTriggers setting is on, and it is off by default.
                if (!Flags.IsFlagSet(layerMask, collider.PhysicsLayer))
                    continue;
                var bounds = collider.Bounds;
                // Colliders holding the start point are always skipped here; in Nez this depends
                // on its Physics.RaycastsStartInColliders setting, which is off by default.
                if (bounds.Contains(start))
                    continue;
                if (RayIntersects(bounds, start, direction, out var fraction, out var normal))
                {
                    found.Add(new RaycastHit
                    {
                        Collider = collider,
                        Fraction = fraction,
                        Distance = direction.Length() * fraction,
                        Point = start + direction * fraction,
                        Normal = normal
                    });
                }
            }
            found.Sort((a, b) => a.Fraction.CompareTo(b.Fraction));
            var count = Math.Min(found.Count, hits.Length);
            for (var i = 0; i < count; i++)
                hits[i] = found[i];
            return count;
        }

        /// <summary>Slab test of a segment (start + direction * t, t in 0..1) against a box.</summary>
        static bool RayIntersects(RectangleF box, Vector2 start, Vector2 direction, out float fraction, out Vector2 normal)
        {
            var tMin = 0f;
            var tMax = 1f;
            normal = Vector2.Zero;
            for (var axis = 0; axis < 2; axis++)
            {
                var origin = axis == 0 ? start.X : start.Y;
                var delta = axis == 0 ? direction.X : direction.Y;
                var min = axis == 0 ? box.Left : box.Top;
                var max = axis == 0 ? box.Right : box.Bottom;
                if (Math.Abs(delta) < Mathf.Epsilon)
                {
                    if (origin < min || origin > max)
                    {
                        fraction = 0;
                        return false;
                    }
                    continue;
                }
                var t1 = (min - origin) / delta;
                var t2 = (max - origin) / delta;
                var sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign);
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    fraction = 0;
                    return false;
                }
            }
            fraction = tMin;
            return true;
        }
    }

    public interface ITriggerListener
    {
        void OnTriggerEnter(Collider other, Collider local);
        void OnTriggerExit(Collider other, Collider local);
    }

    /// <summary>
    /// Tells the ITriggerListener components of both entities when one of the entity's colliders
    /// starts or stops overlapping another collider on its CollidesWithLayers, where either is a trigger.
    /// </summary>
    public class ColliderTriggerHelper
    {
        readonly Entity _entity;
        HashSet<(Collider, Collider)> _activePairs = new HashSet<(Collider, Collider)>();

        public ColliderTriggerHelper(Entity entity) => _entity = entity;

        public void Update()
        {
            var current = new HashSet<(Collider, Collider)>();
            var colliders = _entity.GetComponents<Collider>();
            foreach (var collider in colliders)
            {
                if (!collider.Enabled || !collider.IsColliderRegistered)
                    continue;
                foreach (var neighbor in Physics.BoxcastBroadphaseExcludingSelf(collider, collider.Bounds, collider.CollidesWithLayers))
                {
                    if (!collider.IsTrigger && !neighbor.IsTrigger)
                        continue;
                    if (!collider.Overlaps(neighbor))
                        continue;
                    var pair = (collider, neighbor);
                    current.Add(pair);
                    if (!_activePairs.Contains(pair))
                        Notify(pair, true);
                }
            }
            foreach (var pair in _activePairs)
                if (!current.Contains(pair))
                    Notify(pair, false);
            _activePairs = current;
        }

        static void Notify((Collider local, Collider other) pair, bool isEntering)
        {
            Notify(pair.local, pair.other, isEntering);
            Notify(pair.other, pair.local, isEntering);
        }

        static void Notify(Collider local, Collider other, bool isEntering)
        {
            if (local.Entity == null)
                return;
            foreach (var listener in local.Entity.GetComponents<ITriggerListener>())
            {
                if (isEntering)
                    listener.OnTriggerEnter(other, local);
                else
                    listener.OnTriggerExit(other, local);
            }
        }
    }

    /// <summary>Moves its entity, stopping at the non-trigger colliders it would overlap, then reports triggers.</summary>
    public class Mover : Component
    {
        ColliderTriggerHelper _triggerHelper;

        public override void OnAddedToEntity() => _triggerHelper = new ColliderTriggerHelper(Entity);

        /// <summary>Shortens motion so the entity's solid colliders overlap nothing; true if something was hit.</summary>
        public bool CalculateMovement(ref Vector2 motion, out CollisionResult collisionResult)
        {
            collisionResult = new CollisionResult();
            var hit = false;
            foreach (var collider in Entity.GetComponents<Collider>())
            {
                if (collider.IsTrigger || !collider.Enabled)
                    continue;
                var bounds = collider.Bounds;
                bounds.Offset(motion);
                foreach (var neighbor in Physics.BoxcastBroadphaseExcludingSelf(collider, bounds, collider.CollidesWithLayers))
                {
                    if (neighbor.IsTrigger || neighbor.Entity == Entity)
                        continue;
                    if (collider.CollidesWith(neighbor, motion, out var result))
                    {
                        motion -= result.MinimumTranslationVector;
                        collisionResult = result;
                        hit = true;
                    }
                }
            }
            return hit;
        }

        public bool Move(Vector2 motion, out CollisionResult collisionResult)
        {
            var hit = CalculateMovement(ref motion, out collisionResult);
            Entity.Position += motion;
            _triggerHelper?.Update();
            return hit;
        }
    }
}
