/*
 * Approach moves value toward target by at most maxDelta without passing it: (2, 5, 4) gives 5 and
 * (5, 2, 1) gives 4.
 */
using System;

namespace GalnoLio
{
    public static class MathfUtil
    {
        public static float Approach(float value, float target, float maxDelta)
        {
            return (value <= target) ? Math.Min((value + maxDelta), target) : Math.Max((value - maxDelta), target);
        }
    }
}
