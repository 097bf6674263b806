// Stand-in for Nez (no registry serves it): a float rectangle.
using System;
using Microsoft.Xna.Framework;

namespace Nez
{
    public struct RectangleF : IEquatable<RectangleF>
    {
        public float X, Y, Width, Height;

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public RectangleF(Vector2 location, Vector2 size) : this(location.X, location.Y, size.X, size.Y)
        {
        }

        public static RectangleF Empty => new RectangleF();

        public float Left => X;
        public float Right => X + Width;
        public float Top => Y;
        public float Bottom => Y + Height;
        public Vector2 Center => new Vector2(X + Width / 2, Y + Height / 2);

        public Vector2 Location
        {
            get => new Vector2(X, Y);
            set { X = value.X; Y = value.Y; }
        }

        public Vector2 Size
        {
            get => new Vector2(Width, Height);
            set { Width = value.X; Height = value.Y; }
        }

        public bool Contains(float x, float y) => x >= X && x < Right && y >= Y && y < Bottom;

        public bool Contains(Vector2 point) => Contains(point.X, point.Y);

        public bool Contains(Point point) => Contains(point.X, point.Y);

        public bool Contains(RectangleF other) =>
            other.X >= X && other.Right <= Right && other.Y >= Y && other.Bottom <= Bottom;

        public bool Intersects(RectangleF other) =>
            other.Left < Right && Left < other.Right && other.Top < Bottom && Top < other.Bottom;

        public void Offset(float x, float y)
        {
            X += x;
            Y += y;
        }

        public void Offset(Vector2 amount) => Offset(amount.X, amount.Y);

        /// <summary>The overlapping area of two rectangles, or an empty rectangle.</summary>
        public static RectangleF Intersect(RectangleF a, RectangleF b)
        {
            RectangleF result;
            Intersect(ref a, ref b, out result);
            return result;
        }

        public static void Intersect(ref RectangleF a, ref RectangleF b, out RectangleF result)
        {
            if (!a.Intersects(b))
            {
                result = Empty;
                return;
            }
            var left = Math.Max(a.Left, b.Left);
            var top = Math.Max(a.Top, b.Top);
            result = new RectangleF(left, top, Math.Min(a.Right, b.Right) - left, Math.Min(a.Bottom, b.Bottom) - top);
        }

        /// <summary>Like Intersect, named as the callers use it.</summary>
        public static RectangleF Overlap(RectangleF a, RectangleF b) => Intersect(a, b);

        public static implicit operator RectangleF(Rectangle r) => new RectangleF(r.X, r.Y, r.Width, r.Height);

        public static explicit operator Rectangle(RectangleF r) => new Rectangle((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);

        public static bool operator ==(RectangleF a, RectangleF b) => a.Equals(b);

        public static bool operator !=(RectangleF a, RectangleF b) => !a.Equals(b);

        public bool Equals(RectangleF other) =>
            X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is RectangleF r && Equals(r);

        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);

        public override string ToString() => $"{{X:{X} Y:{Y} Width:{Width} Height:{Height}}}";
    }
}
