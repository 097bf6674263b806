// Stand-in for Nez (no registry serves it): list extensions (in-place shuffle).
using System.Collections.Generic;

namespace Nez
{
    public static class ListExt
    {
        /// <summary>
        /// Puts the items in a random order in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = Random.Range(0, i + 1);
                var tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}
