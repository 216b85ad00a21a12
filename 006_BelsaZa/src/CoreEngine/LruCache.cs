using System.Collections.Generic;

namespace CoreEngine
{
    using System.Collections.Generic;

    /// <summary>
    ///     Fixed size cache with LRU replacement algorithm
    /// </summary>
    /// <typeparam name="T">
    ///     Value type
    /// </typeparam>
    public class LruCache<T> : AbstractCache<T>
    {
        private readonly Taldavex.LruCache<string, T> Lru;

        /// <summary>
        /// lruSize bounds how many entries stay in memory.
        /// </summary>
        public LruCache(int lruSize = 20)
        {
            Lru = new Taldavex.LruCache<string, T>(lruSize);
        }

        /// <summary>
        /// Retrieve the item corresponding to id.
        /// </summary>
        /// <param name="id">
        /// The id of the item to be retrieved.
        /// </param>
        /// <returns>
        /// The cached item in case of success.
        /// Or null in case of failure.
        /// </returns>
        public override T Get(string id)
        {
            if (id == null)
            {
                UnityEngine.Debug.LogError("null id");
                return default(T);
            }

            T value = default(T);

            // On a miss, value stays default(T).
            Lru.Find(ref id, out value);

            return value;
        }

        /// <summary>
        /// Set/reset the item corresponding to id.
        /// </summary>
        /// <param name="id">
        /// The id of the item to be stored.
        /// </param>
        /// <param name="data">
        /// The data of the item to be stored.
        /// </param>
        public override void Put(string id, T data)
        {
            // Storing null evicts the entry, so a null value can never be cached.
            if (data == null)
            {
                Lru.Remove(id);
            }
            else
            {
                Lru[id] = data;
            }
        }
    }
}
