using System.Collections.Generic;

namespace Taldavex
{
    /// <summary>
    /// A map of at most size entries; adding past that drops the entry used longest ago.
    /// </summary>
    public class LruCache<TKey, TValue>
    {
        private readonly int Size;
        private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> Entries;
        // Most recently used first.
        private readonly LinkedList<KeyValuePair<TKey, TValue>> Order = new LinkedList<KeyValuePair<TKey, TValue>>();

        public LruCache(int size)
        {
            Size = size;
            Entries = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>(size);
        }

        /// <summary>
        /// Looks key up and marks it as just used; on a miss value is default.
        /// </summary>
        public bool Find(ref TKey key, out TValue value)
        {
            LinkedListNode<KeyValuePair<TKey, TValue>> node;
            if (!Entries.TryGetValue(key, out node))
            {
                value = default(TValue);
                return false;
            }
            Order.Remove(node);
            Order.AddFirst(node);
            value = node.Value.Value;
            return true;
        }

        public TValue this[TKey key]
        {
            set
            {
                Remove(key);
                Entries[key] = Order.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
                if (Entries.Count > Size)
                    Remove(Order.Last.Value.Key);
            }
        }

        public void Remove(TKey key)
        {
            LinkedListNode<KeyValuePair<TKey, TValue>> node;
            if (Entries.TryGetValue(key, out node))
            {
                Entries.Remove(key);
                Order.Remove(node);
            }
        }
    }
}
