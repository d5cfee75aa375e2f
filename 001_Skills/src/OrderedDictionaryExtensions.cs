/*
 * Adds a linear key lookup to OrderedDictionary.
 */
using System.Collections.Specialized;


namespace MidBossClassic
{
    public static class OrderedDictionaryExtensions
    {
        // used to make .ContainsKey(x) work as it should
        public static bool ContainsKey<T>(this OrderedDictionary dict, T key)
        {
            foreach (var k in dict.Keys)
            {
                // object.Equals matches two nulls and compares boxed values by value; the lookup
                // costs one comparison per key.
                if (object.Equals(k, key))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
