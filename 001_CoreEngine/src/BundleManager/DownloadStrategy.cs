/*
 * Builds a catalogue of downloadable asset bundles from the configured server locations and
 * schedules their downloads by priority. Start first validates a binary record of previously
 * cached bundle versions kept in the temporary cache path, and cleans Unity's cache when that
 * record is missing, unreadable or was written under different server settings. It then loads each
 * location's configuration and bundle list through nested DownloadSource objects, keeping per
 * bundle name the download with the highest version. Until Start finishes, Update does nothing and
 * FetchAssetBundle returns NullDownload.Instance. Afterwards FetchAssetBundle queues downloads
 * under a priority key, Update starts at most one per frame from the highest non-empty key, and
 * each successful queued completion raises the downloaded event and rewrites the cached-version
 * record on a thread-pool thread.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CoreEngine;
using CoreEngine.CoroutineExtension;
using UnityEngine;

namespace CoreEngine.BundleManager
{
    public class DownloadStrategy : PersistentSceneSingleton<DownloadStrategy>,
        IDownloadStrategy
    {
        /// <summary>
        /// Both file names are appended to each location's base path to form the URLs that
        /// DownloadSource.Load fetches.
        /// </summary>
        public const string BundleDataFileName = "BundleData.json";
        public const string BMConfigurationFileName = "BMConfiger.json";

        /// <summary>
        /// One server location: Load fetches its configuration and bundle list, then builds a
        /// Download for every listed bundle, ready for DownloadStrategy to choose between sources.
        /// </summary>
        private class DownloadSource
        {
            private readonly string BasePath;
            private readonly DownloadStrategy Parent;

            /// <summary>
            /// Starts as a default configuration so the clamped limits below stay usable even when
            /// Load never succeeds.
            /// </summary>
            private BMConfiguration mBundlesConfig = new BMConfiguration();

            private DownloadState mUncachedBundleState;
            private ServerConfig.BundleLocation mBundleLocation;

            public DownloadSource(DownloadStrategy owner,
                ServerConfig.LocationInfo location)
            {
                mBundleLocation = location.mLocation;
                BasePath = location.mPath;
                Parent = owner;

                BundleDatas = new Dictionary<string, BundleData>();
                KnownDownloads = new Dictionary<string, IDownload>();
                VersionPrecision = location.mPrecision;

                // URL locations hand DownloadState.None to the downloads they create, and every
                // other location kind hands DownloadState.Failed.
                mUncachedBundleState = location.mLocation == ServerConfig.BundleLocation.URL ? DownloadState.None : DownloadState.Failed;
            }

            public bool Done { get; private set; }
            public bool Success { get; private set; }

            public BundleVersion.Precision VersionPrecision { get; private set; }

            /// <summary>
            /// Clamped so that a zero or negative DownloadRetryTime in the configuration yields 1
            /// rather than 0.
            /// </summary>
            public int MaximumAttempt
            { get { return
                Mathf.Max(mBundlesConfig.DownloadRetryTime, 1);
                }
            }

            /// <summary>
            /// Clamped the same way, for example a DownloadThreadCount of 0 gives 1;
            /// DownloadStrategy copies this value and compares it against CurrentSimultaniousThread
            /// before starting a download.
            /// </summary>
            public int MaximumSimultaniousThread
            { get { return
                Mathf.Max(mBundlesConfig.DownloadThreadCount, 1);
                }
            }

            private string BundlesConfig
            {
                // Joined by plain concatenation, so BasePath must already end with a separator.
                get { return BasePath + DownloadStrategy.BMConfigurationFileName; }
            }

            private string BundlesDataLocation
            {
                get { return BasePath + DownloadStrategy.BundleDataFileName; }
            }

            public IDictionary<string, BundleData> BundleDatas { get; private set; }
            public Dictionary<string, IDownload> KnownDownloads { get; private set; }

            /// <summary>
            /// Done is set on every exit path, because Start and RefreshMissingSources poll it each
            /// frame to stop waiting; Success is set only when both files loaded and parsed.
            /// </summary>
            public IEnumerator Load()
            {
                Success = false;
                Done = false;

                // Both requests are started before either is awaited so they run concurrently; the
                // configuration is then checked first.
                var configCoroutine = this.Parent.StartCoroutine<WWW>(LoadTextFromURL(BundlesConfig));
                var dataCoroutine = this.Parent.StartCoroutine<WWW>(LoadTextFromURL(BundlesDataLocation));

                // Waits for the wrapper coroutine and then for the WWW request it produced before
                // reading error or text.
                yield return configCoroutine.mCoroutine;
                yield return configCoroutine.Value;

                // On a configuration error both requests are disposed and the source ends with
                // Success false, which leaves it in mRemainingSources for RefreshMissingSources to
                // retry.
                if (!string.IsNullOrEmpty(configCoroutine.Value.error))
                {
                    Success = false;
                    Done = true;
                    configCoroutine.Value.Dispose();
                    dataCoroutine.Value.Dispose();
                    yield break;
                }

                yield return dataCoroutine.mCoroutine;
                yield return dataCoroutine.Value;

                if(!string.IsNullOrEmpty(dataCoroutine.Value.error))
                {
                    Success = false;
                    Done = true;
                    configCoroutine.Value.Dispose();
                    dataCoroutine.Value.Dispose();
                    yield break;
                }

                // The parsed content replaces the default configuration and the empty dictionary
                // created in the constructor, so a retried Load rebuilds both.
                mBundlesConfig = BMConfiguration.LoadFromContent(configCoroutine.Value.text);
                BundleDatas = BundleData.LoadFromContent(dataCoroutine.Value.text);

                foreach (var entry in BundleDatas)
                {
                    var url = GetBundleUrl(entry.Value);
                    // Each download receives the parent's HasConnection delegate and this
                    // location's state; entries are keyed by bundle name, so a reload overwrites
                    // them.
                    KnownDownloads[entry.Key] = new Download(entry.Value, url, Parent, mBundleLocation, Parent.HasConnection, mUncachedBundleState);
                }
                
                Success = true;
                Done = true;
            }

            private static IEnumerator LoadTextFromURL(string fileUrl)
            {
                // max-age=0 asks intermediate caches for a fresh copy, since these files describe
                // the current bundle versions.
                var headers = new Dictionary<string, string>
                {
                    {"cache-control","max-age=0"}
                };

                var file = new WWW(fileUrl, null, headers);
                yield return file;
                // The request is yielded again only on success; on error it is just logged, and
                // Load detects the failure through the error property.
                if (file.error == null)
                {
                    yield return file;
                }
                else
                {
                    Debug.LogError(string.Format("{0} - {1}", file.error, fileUrl));
                }
            }

            private string GetBundleUrl(BundleData bundle)
            {
                // For example, ResourceType "ui", Name "menu" and BundleSuffix "unity3d" give
                // BasePath + "ui/menu.unity3d".
                return string.Format("{0}{1}.{2}", GetFolderByResourceType(bundle.ResourceType), bundle.Name, mBundlesConfig.BundleSuffix);
            }

            private string GetFolderByResourceType(string resourceType)
            {
                return BasePath + resourceType + "/";
            }

            private BundleData GetBundle(string bundleName)
            {
                // Returns null for a name that the loaded bundle list does not contain.
                return BundleDatas.ContainsKey(bundleName) ? BundleDatas[bundleName] : null;
            }
        }

        /// <summary>
        /// The download currently chosen for each bundle name, seeded by AddCachedVersions and then
        /// filled by Start and RefreshMissingSources.
        /// </summary>
        private readonly Dictionary<string, IDownload> mKnownDownloads =
            new Dictionary<string, IDownload>();

        /// <summary>
        /// Queued downloads grouped by priority key; mDownloadPriorities is the reverse lookup that
        /// lets OnDownloadComplete find the right set.
        /// </summary>
        private readonly Dictionary<int, HashSet<Download>> mPendingDownloads =
            new Dictionary<int, HashSet<Download>>();

        private readonly Dictionary<Download, int> mDownloadPriorities =
            new Dictionary<Download, int>();

        private const string CachedVersionsFile = "CachedVersions.bin";
        /// <summary>
        /// WalkCachedVersions accepts format IDs 2 and 3, and only format 3 carries the section of
        /// bundle sizes that this class writes.
        /// </summary>
        private const int CachedVersionFormatID = 3;

        /// <summary>
        /// Bundle name mapped to its URL and version, for bundles Unity reports as cached; it also
        /// serves as the lock shared by the record writer threads.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<string, BundleVersion>> mCachedVersions =
            new Dictionary<string, KeyValuePair<string, BundleVersion>>();
        /// <summary>
        /// Placeholder downloads, built from sizes stored in the record, for bundles that have no
        /// entry in mKnownDownloads; KnownBundles lists them too.
        /// </summary>
        private readonly Dictionary<string, IDownload> mUncachedDownloads =
            new Dictionary<string, IDownload>();

        /// <summary>
        /// Sources whose Load failed, kept so that RefreshMissingSources can retry them.
        /// </summary>
        private readonly HashSet<DownloadSource> mRemainingSources =
            new HashSet<DownloadSource>();

        [SerializeField]
        private ServerConfig mServerConfig;
        private bool mDataIsInitialized;

        [SerializeField]
        [ToolTip("Higher values are handled first")]
        private int mPriority;

        /// <summary>
        /// Initialised with an empty handler, so raising the event needs no null check even with no
        /// subscribers.
        /// </summary>
        private System.Action<string, IAssetBundle> mAssetBundleDownloadedEvent =
            (a, b) => { };
        public event System.Action<string, IAssetBundle> AssetBundleDownloadedEvent
        {
            add { mAssetBundleDownloadedEvent += value; }
            remove { mAssetBundleDownloadedEvent -= value; }
        }

        private System.Action<string, IAssetBundle> mAssetBundleUnloadEvent =
            (a, b) => { };
        public event System.Action<string, IAssetBundle> AssetBundleUnloadEvent
        {
            add { mAssetBundleUnloadEvent += value; }
            remove { mAssetBundleUnloadEvent -= value; }
        }

        public int Priority
        {
            get { return mPriority; }
        }

        public bool Initialized
        {
            get { return mDataIsInitialized; }
        }

        public IDictionary<string, IDownload> KnownBundles
        {
            get
            {
                // Returns a new dictionary on each call; a real download shadows an uncached
                // placeholder that has the same name.
                var ret = new Dictionary<string, IDownload>(mKnownDownloads.Count);

                foreach (var entry in mKnownDownloads)
                {
                    ret.Add(entry.Key, entry.Value);
                }

                // Add any unusable downloads
                foreach (var entry in mUncachedDownloads)
                {
                    if (!ret.ContainsKey(entry.Key))
                    {
                        ret.Add(entry.Key, entry.Value);
                    }
                }

                return ret;
            }
        }

        internal int MaximumAttempt { get; private set; }
        /// <summary>
        /// Compared against MaximumSimultaniousThread before each start; nothing in this class
        /// changes it.
        /// </summary>
        internal int CurrentSimultaniousThread { get; set; }
        private int MaximumSimultaniousThread { get; set; }

        /// <summary>
        /// Passed to every Download that a DownloadSource creates; downloads rebuilt from the cache
        /// record get null instead.
        /// </summary>
        public Func<bool> HasConnection { get; set; }

        public void OnEnable()
        {
            DownloadManager.RegisterDownloadStrategy(this);
        }

        public void OnDisable()
        {
            DownloadManager.UnregisterDownloadStrategy(this);
        }

        /// <summary>
        /// Sets the thread limit to 1 before any source loads, then waits for all sources, seeds
        /// versions from the cache record and merges each successful source's bundles.
        /// </summary>
        public IEnumerator Start()
        {
            // Perform default initialization
            MaximumSimultaniousThread = 1;

            string errMsg;
            // A missing record also counts as invalid, so on the first run the Unity cache is
            // cleaned as well.
            if (!this.CheckValidCacheVersion(out errMsg))
            {
                var success = UnityEngine.Caching.CleanCache();
                Debug.Log(string.Format(
                    "Failed to find valid bundle cache ({0}), try cleaning cache. {1}",
                    errMsg, success? "Success!" : "Failed."));
            }

            var locations = mServerConfig.CurrentBundleLocations;
            var sources = new List<DownloadSource>(locations.Count);
            foreach (var loc in locations) {
                var ds = new DownloadSource(this, loc);
                sources.Add(ds);
                StartCoroutine(ds.Load());
            }

            // Wait for all sources to finish loading
            var done = false;
            // Polls once per frame until every source reports Done, whether its load succeeded or
            // failed.
            while (!done)
            {
                yield return null;

                done = true;
                for (var i = 0; i < sources.Count; ++i) {
                    done &= sources[i].Done;
                }
            }

            var knownVersions = new Dictionary<string, BundleVersion>();
            var versionPrecision = new Dictionary<string, BundleVersion.Precision>();

            // Cached entries enter knownVersions and mKnownDownloads first, so a server source
            // replaces one only with a newer version.
            this.ListCachedVersions();
            this.AddCachedVersions(knownVersions);

            foreach (var entry in knownVersions)
            {
                // Cached entries are compared at Minor precision; a source that takes over a
                // bundle stores its own location's precision instead.
                versionPrecision.Add(entry.Key, BundleVersion.Precision.Minor);
            }

            foreach (var ds in sources)
            {
                // Failed sources are set aside for RefreshMissingSources and contribute neither
                // limits nor bundles.
                if (!ds.Success) {
                    this.mRemainingSources.Add(ds);
                    continue;
                }

                // Each successful source overwrites the limits, so the last successful source in
                // the list decides them.
                this.MaximumAttempt = ds.MaximumAttempt;

                this.MaximumSimultaniousThread = ds.MaximumSimultaniousThread;

                foreach (var entry in ds.BundleDatas)
                {
                    var bundleName = entry.Key;
                    var version = entry.Value.Version;
                    var download = ds.KnownDownloads[bundleName];
                    var refVersion = knownVersions.ContainsKey(bundleName) ?
                        knownVersions[bundleName] : BundleVersion.Zero;
                    var precision = versionPrecision.ContainsKey(bundleName) ?
                        versionPrecision[bundleName] : BundleVersion.Precision.Patch;

                    // The comparison must be strictly greater, so when two sources list a bundle
                    // at the same version the first one processed keeps it.
                    if (!knownVersions.ContainsKey(bundleName) ||
                        version.CompareTo(refVersion, precision) > 0)
                    {
                        knownVersions[bundleName] = version;
                        this.mKnownDownloads[bundleName] = download;
                        versionPrecision[bundleName] = ds.VersionPrecision;
                    }
                }
            }

            // Only from here on do Update and FetchAssetBundle act.
            mDataIsInitialized = true;
        }

        public override void OnDestroy()
        {
            // Only the downloads in mKnownDownloads are disposed; the uncached placeholders are
            // left alone.
            foreach (var download in mKnownDownloads.Values)
            {
                download.Dispose();
            }

            mKnownDownloads.Clear();
            mPendingDownloads.Clear();
            mDownloadPriorities.Clear();

            base.OnDestroy();
        }

        /// <summary>
        /// Starts at most one download per frame, taken from the largest priority key that still
        /// has pending downloads.
        /// </summary>
        public void Update()
        {
            if (!this.Initialized)
            {
                return;
            }

            // Fetch the highest priority to be handled
            var maxPriority = int.MinValue;
            // Keys whose set has been emptied are skipped; for example, with key 5 empty and key 2
            // holding one download, 2 is chosen. With nothing pending the value stays int.MinValue
            // and nothing starts unless that key exists.
            foreach (var entry in mPendingDownloads.Keys)
            {
                if (entry > maxPriority && mPendingDownloads[entry].Count > 0)
                {
                    maxPriority = entry;
                }
            }

            StartCurrentPriorityDownload(maxPriority);
        }

        /// <summary>
        /// Retries the failed sources. Unlike Start it does not compare versions: a name already
        /// known keeps its current download and only new names are added.
        /// </summary>
        public IEnumerator RefreshMissingSources()
        {
            var sources = new List<DownloadSource>(mRemainingSources);
            mRemainingSources.Clear();

            for (var i = 0; i < sources.Count; ++i)
            {
                StartCoroutine(sources[i].Load());
            }

            // Wait for all sources to finish loading
            var done = false;
            while (!done)
            {
                yield return null;

                done = true;
                for (var i = 0; i < sources.Count; ++i)
                {
                    done &= sources[i].Done;
                }
            }

            foreach (var ds in sources)
            {
                if (!ds.Success)
                {
                    this.mRemainingSources.Add(ds);
                    continue;
                }

                this.MaximumAttempt = ds.MaximumAttempt;

                this.MaximumSimultaniousThread = ds.MaximumSimultaniousThread;

                foreach (var entry in ds.BundleDatas)
                {
                    var bundleName = entry.Key;
                    var download = ds.KnownDownloads[bundleName];

                    if (mKnownDownloads.ContainsKey(bundleName))
                    {
                        continue;
                    }

                    this.mKnownDownloads[bundleName] = download;
                }
            }
        }


        public IDownload GetDownloadByName( string downloadName )
        {
            if( mKnownDownloads.ContainsKey( downloadName ) )
                return mKnownDownloads[downloadName];
            // Unknown names get the shared NullDownload.Instance rather than null.
            return NullDownload.Instance;
        }

        public IDownload FetchAssetBundle(string bundleName, System.Action<IDownload> onDownloadFinished,
            int downloadPriority, bool stopLowerPriority)
        {
            if (!Initialized)
            {
                // We can't actually do anything right now
                return NullDownload.Instance;
            }

            // If the lookup result is not a Download, the cast yields null and that null is
            // returned to the caller.
            var download = GetDownloadByName(bundleName) as Download;
            if( download == null )
                return download;

            if (download.CurrentState == DownloadState.Completed)
            {
                // An already completed download invokes the callback synchronously and is not
                // queued again.
                onDownloadFinished(download);
                return download;
            }

            // Each call adds both handlers again, so fetching the same bundle twice before it
            // completes runs the caller's callback twice.
            download.CompleteCallbackEvent += onDownloadFinished;
            download.CompleteCallbackEvent += OnDownloadComplete;

            AddToCurrentDownloads(download, downloadPriority);
            if (stopLowerPriority)
            {
                // Only started downloads under strictly lower keys are stopped; they stay in their
                // pending sets.
                StopAllLowerPriorityDownloads(downloadPriority);
            }

            return download;
        }

        internal void Unload(Download download)
        {
            // Raises the unload event for known bundle names and does nothing for any other name.
            if (!mKnownDownloads.ContainsKey(download.ID))
            {
                return;
            }

            mAssetBundleUnloadEvent(download.ID, download.Bundle);
        }

        private void OnDownloadComplete(IDownload dl)
        {
            var download = dl as Download;
            // Downloads that were never queued through AddToCurrentDownloads are ignored, which
            // also covers completions that have already been handled.
            if (download == null || !mDownloadPriorities.ContainsKey(download))
            {
                return;
            }

            var prority = mDownloadPriorities[download];
            mPendingDownloads[prority].Remove(download);
            mDownloadPriorities.Remove(download);

            // A failed download is removed from the queue without raising the event and without
            // being recorded.
            if (!dl.IsFailed)
            {
                mAssetBundleDownloadedEvent(download.ID, download.Bundle);
                RecordCachedVersion(download);
            }
        }

        private void AddToCurrentDownloads(Download download, int downloadPriority)
        {
            // The state is reset before queuing, and StartCurrentPriorityDownload picks only
            // downloads that have neither started nor failed.
            download.CurrentState = DownloadState.Initialized;

            if (!mPendingDownloads.ContainsKey(downloadPriority))
            {
                mPendingDownloads[downloadPriority] = new HashSet<Download>();
            }

            mPendingDownloads[downloadPriority].Add(download);
            mDownloadPriorities[download] = downloadPriority;
        }

        private void StartCurrentPriorityDownload(int priority)
        {
            // A full thread count returns before any queue is inspected, so Update retries on the
            // next frame.
            if (this.CurrentSimultaniousThread >= this.MaximumSimultaniousThread)
                return;

            if (!mPendingDownloads.ContainsKey(priority))
                return;

            // Fetch the first pending download and notify the system to handle it
            foreach (var download in mPendingDownloads[priority])
                if (!download.IsStarted && !download.IsFailed)
                {
                    // HashSet enumeration order is unspecified, so which eligible download starts
                    // first is not defined.
                    download.StartDownload();
                    break;
                }
        }

        private void StopAllLowerPriorityDownloads(int priority)
        {
            // Stop all downloads with lower priority than the provided one
            foreach (var priorityEntry in mPendingDownloads)
            {
                // Equal keys are skipped as well, so only strictly lower priorities are stopped.
                if (priorityEntry.Key >= priority)
                {
                    continue;
                }

                foreach( var downloadEntry in priorityEntry.Value)
                {
                    if (downloadEntry.IsStarted)
                        downloadEntry.StopDownload();
                }
            }
        }

        /// <summary>
        /// Walks the record only to validate it; the entry callbacks do nothing, and the last
        /// reported error is returned.
        /// </summary>
        private bool CheckValidCacheVersion(out string error)
        {
            var outErr = default(string);
            var failure = false;

            this.WalkCachedVersions(
                (errMsg) =>
                {
                    outErr = errMsg;
                    failure = true;
                },
                (a,b,c) => {},
                (a,b) => {}
                );

            error = outErr;
            return !failure;
        }

        /// <summary>
        /// Keeps only the record entries that Unity's cache confirms for that URL and version. Any
        /// failure clears mCachedVersions, but placeholders added before the failure stay in
        /// mUncachedDownloads.
        /// </summary>
        private void ListCachedVersions()
        {
            var failure = false;

            this.mCachedVersions.Clear();

            this.WalkCachedVersions(
                (errMsg) =>
                {
                    failure = true;
                },
                (bundleName,url,rawVersion) =>
                {
                    var version = BundleVersion.FromIdentifier(rawVersion);
                    if (!UnityEngine.Caching.IsVersionCached(url, version.Identifier))
                        return;

                    this.mCachedVersions[bundleName] = new KeyValuePair<string, BundleVersion>(url, version);
                },
                (bundleName, size) =>
                {
                    var data = new BundleData (bundleName) {
                        Size = size
                    };
                    // A placeholder with an empty URL, a connection check that always returns
                    // false and a Failed state.
                    this.mUncachedDownloads [bundleName] = new Download (
                        data, string.Empty, this,
                        ServerConfig.BundleLocation.URL, () => false, DownloadState.Failed);
                }
                );

            if (failure)
            {
                this.mCachedVersions.Clear();
            }
        }

        /// <summary>
        /// Expected layout: an int format ID, an int settings count and that many key/value string
        /// pairs, then for format 3 an int count of (string name, long size) pairs, then an int
        /// count of (string name, string URL, int version) triples. Reading stops at the first
        /// failure, but callbacks for earlier entries have already run.
        /// </summary>
        private void WalkCachedVersions(Action<string> onFailure,
            Action<string,string,int> onEntry, Action<string,long> onKnownVersion)
        {
            var cachedVersionFile = Path.Combine( Application.temporaryCachePath, CachedVersionsFile );
            if( !File.Exists( cachedVersionFile ) )
            {
                onFailure("Cache file not found");
                return;
            }

            using (var stream = File.OpenRead(cachedVersionFile))
            {
                using (var reader = new BinaryReader(stream))
                {
                    try
                    {
                        var formatID = reader.ReadInt32();
                        // Only 2 and 3 pass; for example, 1 or 4 is rejected.
                        if (formatID > CachedVersionFormatID || formatID < 2)
                        {
                            onFailure("Invalid format ID");
                            return;
                        }

                        var count = reader.ReadInt32();
                        // The count and every key and value must match the server configuration,
                        // so any changed setting invalidates the whole record.
                        if (count != this.mServerConfig.mSettings.Count)
                        {
                            onFailure("Settings keyword count mismatch");
                            return;
                        }

                        var settings = new Dictionary<string, string>(count);
                        for (var i = 0; i < count; ++i)
                        {
                            var contentKey = reader.ReadString();
                            var contentValue = reader.ReadString();
                            settings[contentKey] = contentValue;
                        }

                        foreach (var entry in this.mServerConfig.mSettings)
                        {
                            if (!settings.ContainsKey(entry.Key) ||
                                settings[entry.Key] != entry.Value)
                            {
                                onFailure("Settings mismatch");
                                return;
                            }
                        }

                        if (formatID > 2)
                        {
                            var knownVersionCount = reader.ReadInt32();
                            for (var i = 0; i < knownVersionCount; ++i)
                            {
                                var bundleName = reader.ReadString();
                                var size = reader.ReadInt64();
                                onKnownVersion.Invoke(bundleName, size);
                            }
                        }

                        var itemCount = reader.ReadInt32();
                        for (var i = 0; i < itemCount; ++i)
                        {
                            var bundleName = reader.ReadString();
                            var url = reader.ReadString();
                            var version = reader.ReadInt32();
                            onEntry.Invoke(bundleName, url, version);
                        }
                    }
                    catch (Exception e)
                    {
                        // Read errors, such as a truncated file that ends early, are reported
                        // through the same failure callback.
                        onFailure(e.Message);

                        return;
                    }
                }
            }
        }

        private void AddCachedVersions(IDictionary<string, BundleVersion> knownVersions)
        {
            foreach (var entry in this.mCachedVersions)
            {
                var bundleName = entry.Key;
                var url = entry.Value.Key;
                var version = entry.Value.Value;

                // Add cannot hit a duplicate here, because Start passes a fresh dictionary and
                // mCachedVersions keys are unique.
                knownVersions.Add(bundleName, version);

                var data = new BundleData (bundleName) { Version = version };
                this.mKnownDownloads [entry.Key] = new Download (data, url, this,
                    ServerConfig.BundleLocation.URL, null, DownloadState.None);
            }
        }

        private void RecordCachedVersion(Download download)
        {
            // Only bundles from URL locations are recorded.
            if (download.mBundleLocation != ServerConfig.BundleLocation.URL)
            {
                return;
            }

            var cachedVersionFile = Path.Combine( Application.temporaryCachePath, CachedVersionsFile );

            // The entry is updated under the lock, and the thread-pool writer takes the same lock,
            // so a rewrite never enumerates the map while it is being changed.
            lock (this.mCachedVersions)
            {
                this.mCachedVersions[download.ID] =
                    new KeyValuePair<string, BundleVersion>(download.Url, download.Version);
            }

            // Every successful download rewrites the whole record on a thread-pool thread, in the
            // format-3 layout that WalkCachedVersions reads.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                lock (this.mCachedVersions)
                {
                    using (var stream = File.OpenWrite(cachedVersionFile))
                    {
                        using (var writer = new BinaryWriter(stream))
                        {
                            writer.Write(CachedVersionFormatID);
                            writer.Write(this.mServerConfig.mSettings.Count);
                            foreach (var setting in this.mServerConfig.mSettings)
                            {
                                writer.Write(setting.Key);
                                writer.Write(setting.Value);
                            }

                            // Sizes are written for every entry KnownBundles returns;
                            // ListCachedVersions later turns them into placeholder downloads.
                            var knownBundles = KnownBundles;
                            writer.Write(knownBundles.Count);
                            foreach (var entry in knownBundles)
                            {
                                writer.Write(entry.Key);
                                writer.Write(entry.Value.TotalBytes);
                            }

                            writer.Write(this.mCachedVersions.Count);
                            foreach (var entry in this.mCachedVersions)
                            {
                                writer.Write(entry.Key);
                                writer.Write(entry.Value.Key);
                                // The version is stored as its integer Identifier and restored
                                // with BundleVersion.FromIdentifier.
                                writer.Write(entry.Value.Value.Identifier);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless the DEBUG symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void DebugLog(string message)
        {
            Debug.Log(message);
        }
    }
}
