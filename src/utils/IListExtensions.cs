/*
 * Randomly reorders any list with Unity's random generator; an empty or one-item list is left
 * unchanged.
 */
using System.Collections.Generic;

namespace utils {
    internal static class IListExtensions {
        /// <summary>
        /// Fisher-Yates shuffle in place.
        /// </summary>
        internal static void Shuffle<T>(this IList<T> list) {
            for(int i = list.Count - 1; i > 0; i--) {
                // Integer Range excludes its maximum, so i + 1 lets j equal i and leave the item
                // in place.
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }
}
