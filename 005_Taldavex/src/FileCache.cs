/*
 * Stores data entities as one JSON file per entity id inside a cache folder, encrypted with the
 * context's key when asked, with an in-memory LRU in front. SyncDataEntityCache lets such a
 * synchronous store serve the asynchronous cache interface by wrapping each result in an already
 * completed promise. Reads check the LRU first, then load and deserialize the file and remember
 * the entity; writes update both the LRU and the file, and a null entity is evicted from the LRU.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Taldavex.Data;
using Taldavex.Functional;
using Taldavex.Promise;
using MiniJSON;

namespace Taldavex
{
    public abstract class SyncDataEntityCache : AsyncDataEntityCache
    {
        public abstract Exceptional<T> Get<T>(IContext ctx, string entityId) where T : DataEntity;
        public abstract void Set(IContext ctx, string entityId, DataEntity entity);

        IPromise<T> AsyncDataEntityCache.GetAsync<T>(IContext ctx, string entityId)
        {
            var deferred = new Deferred<T>();
            // The promise is completed before it is returned, so callers get the result at once; a
            // failure in Get travels inside the Exceptional.
            return deferred.Complete(Get<T>(ctx, entityId));
        }

        IPromise AsyncDataEntityCache.SetAsync(IContext ctx, string entityId, DataEntity entity)
        {
            // Exceptions from Set are caught and passed on as a failed Exceptional instead of
            // being thrown to the caller.
            Exceptional<object> exceptional;
            try
            {
                Set(ctx, entityId, entity);
                exceptional = Exceptional<object>.Value(null);
            }
            catch (Exception ex)
            {
                exceptional = Exceptional<object>.Exception(ex);
            }

            var deferred = new Deferred();
            return deferred.Complete(exceptional);
        }
    }

    public class FileCache : SyncDataEntityCache
    {
        private readonly LruCache<string, DataEntity> Lru;
        private readonly String CacheFolder;
        private readonly bool Encrypted = false;

        public FileCache(string cacheFolder, bool encrypted = false, int lruSize = 50)
        {
            CacheFolder = cacheFolder;
            Encrypted = encrypted;
            // An empty folder name skips directory creation; Path.Combine then yields the bare
            // entity id, a path relative to the working directory.
            if (CacheFolder != string.Empty)
                Directory.CreateDirectory(CacheFolder);
            Lru = new LruCache<string, DataEntity>(lruSize);
        }

        public override Exceptional<T> Get<T>(IContext ctx, string entityId)
        {
            if (entityId == null)
            {
                return Exceptional<T>.Exception(new Exception("null entityId"));
            }

            DataEntity cached;
            if (Lru.Find(ref entityId, out cached))
            {
                // A cached entity is cast to the requested type.
                return Exceptional<T>.Value((T) cached);
            }

            var filePath = Path.Combine(CacheFolder, entityId);
            var jsonResult = Encrypted
                ? FileUtil.LoadEncryptedJson(ctx, filePath, ctx.EncryptionKey)
                : FileUtil.LoadJson(ctx, filePath);

            // The file is deserialized and cached only when loading succeeded; a failed load
            // passes through as the result's error.
            return jsonResult.ApplyRight(fileJson =>
            {
                var newOne = DataEntity.Deserialize<T>(entityId, fileJson);
                Lru[entityId] = newOne;
                return newOne;
            });
        }

        public override void Set(IContext ctx, string entityId, DataEntity entity)
        {
            var key = entityId;
            var path = Path.Combine(CacheFolder, key);

            // A null entity is evicted from the LRU, and FileUtil.Save is given null for its path.
            if (entity == null)
            {
                Lru.Remove(key);
                FileUtil.Save(ctx, null, path);
            }
            else
            {
                var entJson = Json.Serialize(entity);

                // The same instance is kept in memory, so later Gets return it without reading the
                // file.
                Lru[key] = entity;

                if (Encrypted)
                    FileUtil.SaveEncrypted(ctx, entJson, path, ctx.EncryptionKey);
                else
                    FileUtil.Save(ctx, entJson, path);
            }
        }
    }

    public class Response<T>
    {
        public Response(Request request, Exceptional<T> result)
        {
            Request = request;
            Result = result;
        }

        public Request Request { get; private set; }
        public Exceptional<T> Result { get; private set; }
    }
}
