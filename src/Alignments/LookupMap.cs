using System.Collections.Generic;

namespace Alignments
{
    /// <summary>
    /// Hash map whose Get answers the value type's default (null, 0, false) for a key that is not
    /// present, so callers test the result instead of the key.
    /// </summary>
    public class LookupMap<K, V>
    {
        private readonly Dictionary<K, V> map = new Dictionary<K, V>();

        public int Count
        {
            get { return map.Count; }
        }

        /// <summary>
        /// Reads as Get, writes as Put.
        /// </summary>
        public V this[K key]
        {
            get { return Get(key); }
            set { Put(key, value); }
        }

        public V Get(K key)
        {
            V value;
            if (key == null || !map.TryGetValue(key, out value))
            {
                return default(V);
            }
            return value;
        }

        /// <summary>
        /// Adds the key or replaces its value.
        /// </summary>
        public void Put(K key, V value)
        {
            map[key] = value;
        }

        public bool Remove(K key)
        {
            return key != null && map.Remove(key);
        }

        public bool ContainsKey(K key)
        {
            return key != null && map.ContainsKey(key);
        }

        public void Clear()
        {
            map.Clear();
        }
    }
}
