// Stand-in for Nez (no registry serves it): float maths helpers.
using System;
using Microsoft.Xna.Framework;

namespace Nez
{
    public static class Mathf
    {
        public const float Epsilon = 0.00001f;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Lerp(float from, float to, float t) => from + (to - from) * Clamp01(t);
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);

        /// <summary>Moves start toward end by at most shift, without passing end.</summary>
        public static float Approach(float start, float end, float shift)
        {
            if (start < end)
                return Math.Min(start + shift, end);
            return Math.Max(start - shift, end);
        }

        public static Vector2 AngleToVector(float angleRadians, float length) =>
            new Vector2(MathF.Cos(angleRadians) * length, MathF.Sin(angleRadians) * length);
    }

    public static class Vector2Ext
    {
        public static Vector2 Round(Vector2 vec) => new Vector2(MathF.Round(vec.X), MathF.Round(vec.Y));

        public static Vector2 Normalize(Vector2 vec)
        {
            var length = vec.Length();
            return length < Mathf.Epsilon ? Vector2.Zero : vec / length;
        }
    }

    public static class Flags
    {
        /// <summary>True when any bit of flag (already shifted) is set in self.</summary>
        public static bool IsFlagSet(this int self, int flag) => (self & flag) != 0;

        /// <summary>Sets bit number flag, leaving the others.</summary>
        public static void SetFlag(ref this int self, int flag) => self |= 1 << flag;

        /// <summary>Leaves only bit number flag set.</summary>
        public static void SetFlagExclusive(ref this int self, int flag) => self = 1 << flag;

        public static void UnsetFlag(ref this int self, int flag) => self &= ~(1 << flag);
    }

    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    public enum Edge
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
