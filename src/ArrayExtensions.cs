/*
 * Extension methods on plain arrays, mostly forwarding to System.Array's static helpers so that
 * callers can write them as instance calls.
 */
using System;

public static class ArrayExtensions
{
  public static int Count<T>(this T[] array, Predicate<T> match) {
    int count = 0;
    foreach(var item in array) {
      if(match(item)) {
        count++;
      }
    }
    return count;
  }

  public static bool TrueForAll<T>(this T[] array, Predicate<T> match) {
    return Array.TrueForAll(array, match);
  }

  public static int FindIndex<T>(this T[] array, Predicate<T> match) {
    return Array.FindIndex(array, match);
  }

  /// <summary>
  /// An empty array leaves no valid index here, so the access throws.
  /// </summary>
  public static T GetRandom<T>(this T[] array) {
    return array[UnityEngine.Random.Range(0, array.Length)];
  }

  /// <summary>
  /// Maps each element through filter, keeping the length and order; no element is removed.
  /// </summary>
  public static U[] GetFilteredArray<T, U>(this T[] array, Func<T, U> filter) {
    return Array.ConvertAll(array, item => filter(item));
  }

  public static bool IsNullOrEmpty<T>(this T[] array) {
    return array == null || array.Length == 0;
  }

  public static bool Contains<T>(this T[] array, T item) {
    return Array.IndexOf(array, item) >= 0;
  }

  public static T Find<T>(this T[] array, Predicate<T> match) {
    return Array.Find(array, match);
  }

  public static T[] FindAll<T>(this T[] array, Predicate<T> match) {
    return Array.FindAll(array, match);
  }
}
