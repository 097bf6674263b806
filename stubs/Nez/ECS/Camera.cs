// Stand-in for Nez (no registry serves it): a 2D camera centred on its entity, with zoom.
using Microsoft.Xna.Framework;

namespace Nez
{
    public class Camera : Component
    {
        float _zoom;
        float _minimumZoom = 0.3f;
        float _maximumZoom = 3f;
        Vector2 _origin;

        public Vector2 Position
        {
            get => Entity.Transform.Position;
            set => Entity.Transform.Position = value;
        }

        /// <summary>-1 to 1: 0 is no zoom, 1 is MaximumZoom and -1 MinimumZoom.</summary>
        public float Zoom
        {
            get => _zoom;
            set => _zoom = Mathf.Clamp(value, -1f, 1f);
        }

        public float MinimumZoom
        {
            get => _minimumZoom;
            set => _minimumZoom = value;
        }

        public float MaximumZoom
        {
            get => _maximumZoom;
            set => _maximumZoom = value;
        }

        /// <summary>The scale the zoom value stands for.</summary>
        public float RawZoom => _zoom >= 0 ? MathHelper.Lerp(1f, _maximumZoom, _zoom) : MathHelper.Lerp(1f, _minimumZoom, -_zoom);

        public Vector2 Origin => _origin;

        internal void SetViewSize(int width, int height) => _origin = new Vector2(width / 2f, height / 2f);

        public void ZoomIn(float deltaZoom) => Zoom += deltaZoom;

        public void ZoomOut(float deltaZoom) => Zoom -= deltaZoom;

        /// <summary>
        /// Nez's camera also has a rotation and builds this as a Matrix2D. This stub has neither,
        /// so its matrix only moves, scales and recentres.
        /// </summary>
        public Matrix TransformMatrix =>
            Matrix.CreateTranslation(-Position.X, -Position.Y, 0) *
            Matrix.CreateScale(RawZoom, RawZoom, 1) *
            Matrix.CreateTranslation(_origin.X, _origin.Y, 0);

        public Matrix InverseTransformMatrix => Matrix.Invert(TransformMatrix);

        /// <summary>The world area the camera sees.</summary>
        public RectangleF Bounds
        {
            get
            {
                var topLeft = ScreenToWorldPoint(Vector2.Zero);
                var bottomRight = ScreenToWorldPoint(_origin * 2);
                return new RectangleF(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            }
        }

        public Vector2 WorldToScreenPoint(Vector2 worldPosition) => Vector2.Transform(worldPosition, TransformMatrix);

        public Vector2 ScreenToWorldPoint(Vector2 screenPosition) => Vector2.Transform(screenPosition, InverseTransformMatrix);
    }
}
