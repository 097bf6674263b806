// Stand-in for Nez (no registry serves it): an entity's position, rotation and scale.
using Microsoft.Xna.Framework;

namespace Nez
{
    public class Transform
    {
        public readonly Entity Entity;
        Vector2 _position;
        float _rotation;
        Vector2 _scale = Vector2.One;

        public Transform(Entity entity)
        {
            Entity = entity;
        }

        public Vector2 Position
        {
            get => _position;
            set => SetPosition(value);
        }

        /// <summary>Rotation in radians.</summary>
        public float Rotation
        {
            get => _rotation;
            // Unlike SetPosition and SetScale, this skips Entity.OnTransformChanged, so components
            // hear nothing; in Nez a rotation change notifies them too.
            set => _rotation = value;
        }

        public float RotationDegrees
        {
            get => MathHelper.ToDegrees(_rotation);
            set => _rotation = MathHelper.ToRadians(value);
        }

        public Vector2 Scale
        {
            get => _scale;
            set => SetScale(value);
        }

        public Transform SetPosition(Vector2 position)
        {
            if (_position == position)
                return this;
            _position = position;
            Entity.OnTransformChanged();
            return this;
        }

        public Transform SetScale(Vector2 scale)
        {
            _scale = scale;
            Entity.OnTransformChanged();
            return this;
        }

        public Transform SetScale(float scale) => SetScale(new Vector2(scale));
    }
}
