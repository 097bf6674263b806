/*
 * Wraps one Nez Collider and answers whether it would collide with the scene's Solid, Actor and
 * JumpThru components when shifted by an offset. The Check overloads apply the per-object filters.
 * The CheckSolid, CheckJumpThru and CheckActor scans over Core.Scene stop at the first hit, while
 * the Find methods collect every hit. Only the collider is stored, so each answer reflects the
 * scene at the moment of the call.
 */
using Microsoft.Xna.Framework;
using Nez;
using System.Collections.Generic;

namespace GalnoLio
{
    public class HitBox
    {
        private Collider collider;

        public Collider Collider => collider;
        public Entity Entity => collider.Entity;

        public HitBox(Collider collider)
        {
            this.collider = collider;
        }

        // 检测与固实物体是否碰撞
        public bool Check(Solid solid, Vector2 offset)
        {
            // A disabled Solid component is rejected before any shape test; a disabled collider on
            // an enabled Solid is rejected further down.
            if (!solid.Enabled)
                return false;

            var other = solid.Collider;

            // The shape test runs before the enabled and same-entity filters, so it is computed
            // even when those filters then reject the result.
            var isCollided = Collider.CollidesWith(other, offset, out var _);

            return other.Enabled &&
                   other.Entity != Entity &&
                   isCollided;
        }

        // 检测与Actor是否碰撞
        public bool Check(Actor actor, Vector2 offset)
        {
            var other = actor.Collider;
            var otherType = other.PhysicsLayer;
            // Only this collider's mask is consulted, so the filter is one-sided: an Actor can
            // still be hit even if its own mask leaves out this collider's layer.
            var thisWantsCollisionWith = Collider.CollidesWithLayers;

            //如果当前检测的碰撞层级没有存储的Actor碰撞层，那么无视碰撞
            if (!Flags.IsFlagSet(thisWantsCollisionWith, otherType))
                return false;

            var isCollided = Collider.CollidesWith(other, offset, out var _);

            // An Actor on the same entity as this collider is never reported, so a body cannot
            // collide with itself.
            var isSameEntity = other.Entity.Equals(Entity);

            return other.Enabled && isSameEntity == false && isCollided;
        }

        // 检测与单项平台是否碰撞
        public bool Check(JumpThru jumpThru, Vector2 offset)
        {
            var other = jumpThru.Collider;

            // Unlike the Solid overload, only the collider's Enabled flag is checked here, not the
            // JumpThru component's.
            var isCollided = Collider.CollidesWith(other, offset, out var _);

            return other.Enabled &&
                   other.Entity != Entity &&
                   isCollided;
        }

        // 检测场景中所有的固实物体是否有碰撞
        public bool CheckSolid(Vector2 offset)
        {
            // Every scan queries the whole scene again, so its cost grows with the number of
            // components of that type.
            List<Solid> solids = Core.Scene.FindComponentsOfType<Solid>();

            foreach (var solid in solids)
            {
                if (Check(solid, offset))
                    return true;
            }

            return false;
        }

        // 检测场景中所有的单项平台是否碰撞
        public bool CheckJumpThru(Vector2 offset)
        {
            var jumpThrus = Core.Scene.FindComponentsOfType<JumpThru>();
            foreach (var jumpThru in jumpThrus)
            {
                if (Check(jumpThru, offset))
                    return true;
            }
            return false;
        }

        // 检测场景中所有的Actor是否碰撞
        public bool CheckActor(Vector2 offset)
        {
            List<Actor> actors = Core.Scene.FindComponentsOfType<Actor>();
            foreach (var actor in actors)
            {
                if (Check(actor, offset))
                    return true;
            }

            return false;
        }

        // 检测是否脱离单项平台，返回true代表脱离
        public bool CheckOut(JumpThru jumpThru, Vector2 offset)
        {
            var other = jumpThru.Collider;

            var collideBounds = Collider.Bounds.Intersects(other.Bounds);

            var isCollided = Collider.CollidesWith(other, offset, out var _);

            // True only when the unshifted bounds miss the platform's bounds while the shifted
            // collider overlaps it; a collider already overlapping the platform yields false. Here
            // the JumpThru component's Enabled flag is tested rather than its collider's.
            return jumpThru.Enabled &&
                   other.Entity != Entity &&
                   !collideBounds &&
                   isCollided;
        }

        // 找到场景中所有与自身碰撞的实体
        public List<Solid> FindSolid(Vector2 offset)
        {
            // Returns a new list in the order the scene query gives, empty when nothing is hit.
            List<Solid> entities = new List<Solid>();

            List<Solid> targets = Core.Scene.FindComponentsOfType<Solid>();
            foreach (var component in targets)
            {
                if (Check(component, offset))
                {
                    entities.Add(component);
                }
            }

            return entities;
        }

        // 找到场景中所有与自身碰撞的实体
        public List<Actor> FindActor(Vector2 offset)
        {
            List<Actor> entities = new List<Actor>();

            List<Actor> targets = Core.Scene.FindComponentsOfType<Actor>();
            foreach (var component in targets)
            {
                if (Check(component, offset))
                {
                    entities.Add(component);
                }
            }

            return entities;
        }

        // 找到场景中所有与自身碰撞的实体
        public List<JumpThru> FindJumpThru(Vector2 offset)
        {
            List<JumpThru> entities = new List<JumpThru>();

            List<JumpThru> targets = Core.Scene.FindComponentsOfType<JumpThru>();
            foreach (var component in targets)
            {
                if (Check(component, offset))
                {
                    entities.Add(component);
                }
            }

            return entities;
        }
    }
}
