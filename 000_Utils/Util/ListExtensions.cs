/*
 * Swaps two list elements in place; an index out of range throws ArgumentOutOfRangeException.
 */
using System.Collections.Generic;

namespace Util
{
    public static class ListExtensions
    {
        public static void Swap<T>(this List<T> list, int i, int j)
        {
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }
}
