using System;
using System.Collections.Generic;
using Taldavex.Data;
using Taldavex.Promise;
using Taldavex.Requests.Entity;

namespace Taldavex
{
    /// <summary>
    /// Keeps the entities of registered ids loaded from the server, in batches, and loads them again
    /// every refresh period when that is above 0. OnChanged gets each registered id with its entity,
    /// or null when the server holds none; those ids are listed in mIdsWithoutData.
    /// </summary>
    public class EntityProvider<T> where T : DataEntity
    {
        private readonly int mBatchSize;
        private readonly float mRefreshSeconds;
        private readonly HashSet<string> mRegistered = new HashSet<string>();
        private readonly Dictionary<string, T> mEntities = new Dictionary<string, T>();

        public readonly HashSet<string> mIdsWithoutData = new HashSet<string>();

        public event Action<string, T> OnChanged;

        public EntityProvider(int batchSize, float refreshSeconds)
        {
            mBatchSize = batchSize;
            mRefreshSeconds = refreshSeconds;
        }

        public IPromise Register(IContext ctx, IEnumerable<string> ids)
        {
            var added = new List<string>();
            foreach (var id in ids)
            {
                if (mRegistered.Add(id))
                    added.Add(id);
            }
            return Load(ctx, added);
        }

        public void Run(IContext ctx)
        {
            if (mRefreshSeconds > 0f)
                PromiseExtensions.LoopPromise(ctx, () => Load(ctx, new List<string>(mRegistered)), TimeSpan.FromSeconds(mRefreshSeconds), -1);
        }

        /// <summary>
        /// Resolves with an entry for every id, null where the server holds no entity. With
        /// useCache, ids already loaded are not asked again.
        /// </summary>
        public IPromise<Dictionary<string, T>> GetAsync(IContext ctx, bool useCache, params string[] ids)
        {
            var missing = new List<string>();
            foreach (var id in ids)
            {
                if (!useCache || !mEntities.ContainsKey(id))
                    missing.Add(id);
            }
            return Load(ctx, missing).ThenAsync(() =>
            {
                var result = new Dictionary<string, T>();
                foreach (var id in ids)
                {
                    T entity;
                    mEntities.TryGetValue(id, out entity);
                    result[id] = entity;
                }
                return Deferred<Dictionary<string, T>>.Success(result);
            });
        }

        private IPromise Load(IContext ctx, List<string> ids)
        {
            var batches = new List<IPromise>();
            for (int start = 0; start < ids.Count; start += mBatchSize)
            {
                var batch = ids.GetRange(start, Math.Min(mBatchSize, ids.Count - start));
                batches.Add(Storage.SendGetEntitiesRequest(ctx, batch).Then(res =>
                {
                    var found = res.Result.ThrowOrExtract();
                    foreach (var id in batch)
                    {
                        object json;
                        var entity = found.TryGetValue(id, out json) ? DataEntity.Deserialize<T>(id, json as IDictionary<string, object>) : null;
                        mEntities[id] = entity;
                        if (!mRegistered.Contains(id))
                            continue;
                        if (entity == null)
                            mIdsWithoutData.Add(id);
                        else
                            mIdsWithoutData.Remove(id);
                        if (OnChanged != null)
                            OnChanged(id, entity);
                    }
                }));
            }
            return Deferred<object>.When(batches.ToArray());
        }
    }
}
