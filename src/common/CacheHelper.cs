using System;
using System.Collections.Concurrent;

namespace common
{
    /// <summary>
    /// Process-wide cache; an entry is gone once its absolute expiration has passed.
    /// </summary>
    public class CacheHelper
    {
        private static ConcurrentDictionary<string, Tuple<object, DateTime>> cache = new ConcurrentDictionary<string, Tuple<object, DateTime>>();

        public static object Read(string key)
        {
            Tuple<object, DateTime> entry;
            if (cache.TryGetValue(key, out entry) && entry.Item2 > DateTime.Now)
            {
                return entry.Item1;
            }
            return null;
        }

        /// <summary>
        /// Replaces any earlier value under the same key.
        /// </summary>
        public static void Add(string key, object value, DateTime absoluteExpiration)
        {
            cache[key] = Tuple.Create(value, absoluteExpiration);
        }
    }
}
