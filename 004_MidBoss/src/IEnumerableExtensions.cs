/*
 * Copies a sequence into a per-thread array that is cached per element type, then yields from that
 * array, so every item is read from the source before the first one is returned. A type marked as
 * in use makes a nested call for the same type take a fresh array instead of overwriting the
 * shared one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MidBoss {
  public static class IEnumerableExtensions {
    [ThreadStatic]
    static Dictionary<Type, object> cachedArrays;
    [ThreadStatic]
    static HashSet<Type> cacheInUse;

    public static IEnumerable<T> SafeEnumerate<T> (this IEnumerable<T> e)
    {
      int count;
      if (e is ICollection)
        count = ((ICollection)e).Count;
      else
        count = e.Count ();

      if (count == 0)
        yield break;

      // ThreadStatic fields start null on each thread, so both are created lazily here.
      if (cachedArrays == null) {
        cachedArrays = new Dictionary<Type, object> ();
      }
      if (cacheInUse == null) {
        cacheInUse = new HashSet<Type> ();
      }

      Type type = typeof(T);
      T[] array;
      bool cached;
      if (cacheInUse.Contains (type)) {
        // If cache in use we are in a recursive loop, we should get a
        // non-cached array
        array = new T[count];
        cached = false;
      }
      else {
        object value;
        if (!cachedArrays.TryGetValue (type, out value)) {
          array = new T[count];
          cachedArrays[type] = array;
        } else {
          array = (T[])value;
        }

        // A cached array only grows, and one longer than count is reused, which is why yielding
        // stops at count rather than at the array's Length.
        if (array.Length < count) {
          array = new T[count];
          cachedArrays[type] = array;
        }

        cacheInUse.Add (type);
        cached = true;
      }

      int index = 0;
      foreach (T item in e) {
        array[index] = item;
        index++;
      }
      count = index;

      for (int i = 0; i < count; i++) {
        yield return array[i];
      }

      if (cached)
        cacheInUse.Remove (type);
    }
  }
}
