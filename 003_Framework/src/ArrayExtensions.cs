using System;

namespace Galsavel.Framework
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Copies part of an array into a new array.
        /// </summary>
        public static T[] Slice<T>(this T[] array, int start, int length)
        {
            T[] slice = new T[length];
            Array.Copy(array, start, slice, 0, length);
            return slice;
        }
    }
}
