using System;

namespace CoreEngine
{
    using Taldavex;
    using Taldavex.Functional;
    using System.IO;
    using System.Threading;
    using UnityEngine;

    /// <summary>
    /// Cache system combining memory cache and file cache.
    /// </summary>
    /// <typeparam name="T">
    /// The type of object to be cached.
    /// </typeparam>
    public class LruFileCache<T> : LruCache<T>
    {
        private readonly string CacheFolder;
        private Func<byte[], T> mBytesToType;
        private Func<T, byte[]> mTypeToBytes;
        private IContext mContext;
        private Thread mCleanThread;
        private int mKeepFileDelay = 30;

        /// <summary>
        /// Initializes a new instance of the <see cref="LruFileCache{T}"/> class.
        /// </summary>
        /// <param name="cacheFolder">
        /// The folder where to store file cache.
        /// </param>
        public LruFileCache( IContext context, string cacheFolder, Func<byte[], T> bytesToType, Func<T, byte[]> typeToBytes, int lruSize = 20)
            : base(lruSize)
        {
            // An empty cacheFolder skips directory creation; paths then resolve relative to the
            // working directory.
            this.mContext = context;
            this.mTypeToBytes = typeToBytes;
            this.mBytesToType = bytesToType;

            this.CacheFolder = cacheFolder;

            if (this.CacheFolder != string.Empty)
            {
                Directory.CreateDirectory(this.CacheFolder);
            }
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

            T value = base.Get(id);

            // Memory hit first. A default value for value types also counts as a miss and goes to
            // disk.
            if (value != null)
            {
                return value;
            }

            // The id is used as the file name, so it must be valid in a path.
            string path = Path.Combine(this.CacheFolder, id);

            Exceptional<T> result = FileUtil.Load(mContext, path, mBytesToType);

			if (result.IsLeft)
			{
				return default(T);
			}

            value = result.RightValue;

            // Promotes a disk hit into memory so repeated reads skip the file.
            base.Put(id, value);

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
            base.Put(id, data);

            string path = Path.Combine(this.CacheFolder, id);

            // Null data saves a null payload to the file instead of serialized bytes.
            if(data == null)
            {
                FileUtil.Save<byte[]>(this.mContext, null, path);
                return;
            }

            FileUtil.Save(this.mContext, this.mTypeToBytes(data), path);
        }

        /// <summary>
        /// Removes files stored in cache for more than a certain amount of time
        /// </summary>
        /// <param name="keepDays">Number of days to keep the cache entries - default to 30 days</param>
        public void CleanFiles(int keepDays = 30)
        {
            this.mKeepFileDelay = keepDays;
            // Runs on a background thread; each call starts a new thread without waiting for an
            // earlier one.
            this.mCleanThread = new Thread(this.CleanFilesImpl);
            this.mCleanThread.Start();
        }

        private void CleanFilesImpl()
        {
            try
            {
                string[] files = Directory.GetFiles(this.CacheFolder);

                DateTime now = DateTime.Now;

                foreach (string file in files)
                {
                    // Ignore system files
                    var attribs = File.GetAttributes(file);
                    if ((attribs & FileAttributes.System) == FileAttributes.System)
                    {
                        continue;
                    }

                    // Age is measured from last access time, so the result depends on the file
                    // system updating it. Example: keepDays 30 and last access 31 days ago deletes
                    // the file.
                    DateTime lastAccessTime = File.GetLastAccessTime(file);
                    TimeSpan delta = now - lastAccessTime;

                    if (delta.TotalDays >= this.mKeepFileDelay)
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

    }
}
