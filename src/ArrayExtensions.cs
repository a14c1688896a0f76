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
}
