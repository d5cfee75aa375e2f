using System.Collections.Generic;

namespace Galsavel.Framework
{
    public static class ListExtensions
    {
        /// <summary>
        /// Goes through a list from its last item to its first, leaving the list as it is.
        /// </summary>
        public static IEnumerable<T> Reversed<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                yield return list[i];
            }
        }

        public static void Swap<T>(this IList<T> list, int first, int second)
        {
            T item = list[first];
            list[first] = list[second];
            list[second] = item;
        }
    }
}
