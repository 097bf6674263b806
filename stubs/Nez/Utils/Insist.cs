// Stand-in for Nez (no registry serves it): assertions that throw with their message when they fail.
using System;

namespace Nez
{
    public static class Insist
    {
        public static void IsNotNull(object obj, string message = "expected a value, got null")
        {
            if (obj == null)
                throw new InvalidOperationException(message);
        }

        public static void IsTrue(bool condition, string message = "expected true, got false")
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }
    }
}
