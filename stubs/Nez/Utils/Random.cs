// Stand-in for Nez (no registry serves it): random numbers and picks from one shared generator.
namespace Nez
{
    public static class Random
    {
        static readonly System.Random _rng = new System.Random();

        /// <summary>
        /// An int from min (inclusive) to max (exclusive).
        /// </summary>
        public static int Range(int min, int max)
        {
            return _rng.Next(min, max);
        }

        /// <summary>
        /// A float from min up to max.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)_rng.NextDouble() * (max - min);
        }

        public static T Choose<T>(params T[] items)
        {
            return items[_rng.Next(items.Length)];
        }
    }
}
