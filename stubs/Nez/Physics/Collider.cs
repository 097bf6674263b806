// Stand-in for Nez (no registry serves it): axis-aligned box colliders with physics layers.
using System;
using Microsoft.Xna.Framework;

namespace Nez
{
    public struct CollisionResult
    {
        public Collider Collider;
        public Vector2 Normal;
        /// <summary>How far the moving collider must go back to stop overlapping.</summary>
        public Vector2 MinimumTranslationVector;
        public Vector2 Point;
    }

    public abstract class Collider : Component
    {
        /// <summary>The layer bit this collider sits on.</summary>
        public int PhysicsLayer = 1 << 0;
        /// <summary>The layer bits this collider looks for.</summary>
        public int CollidesWithLayers = Physics.AllLayers;
        public bool IsTrigger;
        public bool ShouldColliderScaleAndRotateWithTransform = true;
        protected Vector2 _localOffset;
        RectangleF _bounds;
        protected bool _isBoundsDirty = true;

        public bool IsColliderRegistered { get; internal set; }

        public Vector2 LocalOffset
        {
            get => _localOffset;
            set => SetLocalOffset(value);
        }

        public Collider SetLocalOffset(Vector2 offset)
        {
            _localOffset = offset;
            _isBoundsDirty = true;
            return this;
        }

        /// <summary>
        /// Where the collider is in the world, worked out again after its entity moves; a collider
        /// whose entity is gone keeps its last bounds.
        /// </summary>
        public RectangleF Bounds
        {
            get
            {
                if (_isBoundsDirty && Entity != null)
                {
                    _bounds = CalculateBounds();
                    _isBoundsDirty = false;
                }
                return _bounds;
            }
        }

        protected abstract RectangleF CalculateBounds();

        public override void OnAddedToEntity()
        {
            if (Enabled)
                Physics.AddCollider(this);
        }

        public override void OnRemovedFromEntity() => Physics.RemoveCollider(this);

        public override void OnEnabled()
        {
            if (Entity?.Scene != null && Entity.Components.IsAttached(this))
                Physics.AddCollider(this);
        }

        public override void OnDisabled() => Physics.RemoveCollider(this);

        internal void OnEntityMoved() => _isBoundsDirty = true;

        public bool Overlaps(Collider other) => Bounds.Intersects(other.Bounds);

        public bool CollidesWith(Collider other, out CollisionResult result) => CollidesWith(other, Vector2.Zero, out result);

        /// <summary>True when this collider, moved by motion, overlaps the other one.</summary>
        public bool CollidesWith(Collider other, Vector2 motion, out CollisionResult result)
        {
            // Only the two bounds rectangles are compared here, so every collider acts as an
            // unrotated box; Nez tests the collider shapes against each other instead.
            result = new CollisionResult();
            var moved = Bounds;
            moved.Offset(motion);
            var otherBounds = other.Bounds;
            if (!moved.Intersects(otherBounds))
                return false;

            result.Collider = other;
            // push out along the axis of least overlap
            var pushLeft = moved.Right - otherBounds.Left;
            var pushRight = otherBounds.Right - moved.Left;
            var pushUp = moved.Bottom - otherBounds.Top;
            var pushDown = otherBounds.Bottom - moved.Top;
            var x = pushLeft < pushRight ? pushLeft : -pushRight;
            var y = pushUp < pushDown ? pushUp : -pushDown;
            if (Math.Abs(x) < Math.Abs(y))
            {
                result.MinimumTranslationVector = new Vector2(x, 0);
                result.Normal = new Vector2(-Math.Sign(x), 0);
            }
            else
            {
                result.MinimumTranslationVector = new Vector2(0, y);
                result.Normal = new Vector2(0, -Math.Sign(y));
            }
            result.Point = moved.Center;
            return true;
        }

        public override void DebugRender(Batcher batcher) => batcher.DrawHollowRect(Bounds, IsTrigger ? Color.Blue : Color.Red);
    }

    public class BoxCollider : Collider
    {
        float _width, _height;

        /// <summary>A box centred on the entity.</summary>
        public BoxCollider(float width, float height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>A box whose top-left corner is (x, y) from the entity.</summary>
        public BoxCollider(float x, float y, float width, float height) : this(width, height) =>
            _localOffset = new Vector2(x + width / 2, y + height / 2);

        public BoxCollider(Rectangle rect) : this(rect.X, rect.Y, rect.Width, rect.Height)
        {
        }

        public float Width
        {
            get => _width;
            set => SetSize(value, _height);
        }

        public float Height
        {
            get => _height;
            set => SetSize(_width, value);
        }

        public BoxCollider SetSize(float width, float height)
        {
            _width = width;
            _height = height;
            _isBoundsDirty = true;
            return this;
        }

        public BoxCollider SetWidth(float width) => SetSize(width, _height);

        public BoxCollider SetHeight(float height) => SetSize(_width, height);

        protected override RectangleF CalculateBounds()
        {
            // Only the scale is taken from the transform and rotation is ignored here, whereas Nez
            // turns a box collider into a rotated polygon when its entity rotates and this flag is
            // set.
            var scale = ShouldColliderScaleAndRotateWithTransform ? Entity.Transform.Scale : Vector2.One;
            var width = _width * Math.Abs(scale.X);
            var height = _height * Math.Abs(scale.Y);
            var center = Entity.Transform.Position + _localOffset * scale;
            return new RectangleF(center.X - width / 2, center.Y - height / 2, width, height);
        }
    }
}
