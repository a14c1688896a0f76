/*
 * Adds removal, mapping and null-check helpers to List<T>. PopRandom builds on Pop, and the
 * removal helpers change the list in place.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace System.Collections.Generic
{
    public static class ListExtensions
    {
        /// <summary>
        /// Removes and returns an element at a given position
        /// </summary>
        /// <typeparam name="T">The list type.</typeparam>
        /// <param name="list">The list to process.</param>
        /// <param name="index">The index to remove from.</param>
        /// <returns>The object removed, or the default value if no object could be removed.</returns>
        public static T Pop<T>(this List<T> list, int index)
        {
            // Only an index past the end returns default; a negative index is not caught here and
            // reaches the list's indexer.
            if (list.Count <= index)
            {
                return default(T);
            }

            T temp = list[index];
            list.RemoveAt(index);
            return temp;
        }
        
        /// <summary>
        /// Removes and returns a random element
        /// </summary>
        /// <typeparam name="T">The list type.</typeparam>
        /// <param name="list">The list to process.</param>
        /// <returns>The object removed, or the default value if no object could be removed.</returns>
        public static T PopRandom<T>(this List<T> list)
        {
            if (list.Count == 0)
            {
                return default(T);
            }

            // Unity's integer Random.Range excludes the maximum, so the index falls in 0..Count-1.
            return Pop(list, UnityEngine.Random.Range(0, list.Count));
        }

        /// <summary>
        /// Returns a new list holding the result of the filter for each element
        /// </summary>
        /// <typeparam name="T">The list type.</typeparam>
        /// <param name="list">The list to process.</param>
        /// <param name="filter">Maps each element.</param>
        /// <returns>The list of mapped elements.</returns>
        public static List<U> GetFilteredList<T, U>(this List<T> list, Func<T, U> filter)
        {
            List<U> returnList = new List<U> { };
            // Despite the name, nothing is dropped: the result has one mapped element per input
            // element, in the same order.
            for (int i = 0; i < list.Count; i++)
            {
                returnList.Add(filter(list[i]));
            }

            return returnList;
        }

        public static void RemoveRange<T>(this List<T> list, IEnumerable<T> collectionToRemove)
        {
            // Each item removes only its first equal element. Items not in the list are ignored,
            // and an item listed twice removes two matches. Passing the list itself would modify
            // it while it is being enumerated.
            foreach (T obj in collectionToRemove)
            {
                list.Remove(obj);
            }
        }

        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            // Works on a null reference because extension methods are static calls.
            return list == null || list.Count == 0;
        }
    }
}
