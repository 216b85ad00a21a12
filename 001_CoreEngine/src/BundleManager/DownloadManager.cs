/*
 * Singleton front end for asset bundle downloads. Registered download strategies are kept in
 * descending priority order, and each request goes to them in turn: the first useful answer wins,
 * and NullDownload.Instance stands in when none answers. Download and unload events raised by
 * strategies are forwarded through the manager's own static events. A single optional file
 * download strategy handles plain file downloads.
 */
namespace CoreEngine.BundleManager
{
    using System;
    using System.Collections.Generic;

    #region Class
    public class DownloadManager : PersistentRAIISingleton<DownloadManager>
    {
        #region Call Back Events
        /// <summary>
        /// Subscribing goes through Instance; removal is skipped when HasInstance is false.
        /// </summary>
        public static event Action<string, IAssetBundle> AssetBundleDownloadedEvent
        {
            add
            {
                Instance.mAssetBundleDownloadedEvent += value;
            }
            remove
            {
                if (HasInstance)
                {
                    Instance.mAssetBundleDownloadedEvent -= value;
                }
            }
        }
        public static event Action<string, IAssetBundle> AssetBundleUnloadEvent
        {
            add
            {
                Instance.mAssetBundleUnloadEvent += value;
            }
            remove
            {
                if (HasInstance)
                {
                    Instance.mAssetBundleUnloadEvent -= value;
                }
            }
        }
        #endregion
        #region Public Attributes
        public static readonly List<BundleMonitor> BundleMonitors = new List<BundleMonitor>();
        public static bool Initialized
        {
            get
            {
                // True only if an instance exists and every registered strategy reports
                // Initialized; with no strategies it is true.
                if (!HasInstance)
                {
                    return false;
                }
                foreach (var strategy in Instance.mDownloadStrategies)
                {
                    if (!strategy.Initialized)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        public static IDictionary<string, IDownload> KnownBundles
        {
            get
            {
                // Builds a new merged map on each read; when two strategies know the same name,
                // the higher-priority one is kept.
                var knownBundles = new Dictionary<string, IDownload>();
                foreach (var strategy in Instance.mDownloadStrategies)
                {
                    foreach (var download in strategy.KnownBundles)
                    {
                        if (knownBundles.ContainsKey(download.Key) == false)
                        {
                            knownBundles[download.Key] = download.Value;
                        }
                    }
                }
                return knownBundles;
            }
        }
        #endregion
        #region Public Interface

        #region Strategy Management
        public static void RegisterDownloadStrategy(IDownloadStrategy strategy)
        {
            Instance.mDownloadStrategies.Add(strategy);
            // Sorting by descending priority means strategies with priorities 1, 5, 3 are queried
            // as 5, 3, 1.
            Instance.mDownloadStrategies.Sort((a, b) => { return -a.Priority.CompareTo(b.Priority); });

            // The manager subscribes to each registered strategy's events, and
            // UnregisterDownloadStrategy removes these before dropping it.
            strategy.AssetBundleDownloadedEvent += Instance.OnAssetBundleDownloaded;
            strategy.AssetBundleUnloadEvent += Instance.OnAssetBundleUnload;
        }
        public static void UnregisterDownloadStrategy(IDownloadStrategy strategy)
        {
            if (HasInstance) // may have been unregistered by the destructor
            {
                strategy.AssetBundleDownloadedEvent -= Instance.OnAssetBundleDownloaded;
                strategy.AssetBundleUnloadEvent -= Instance.OnAssetBundleUnload;

                Instance.mDownloadStrategies.Remove(strategy);
            }
        }
        #endregion
        #region File Strategy Management
        public static void RegisterFileDownloadStrategy(IFileDownloadStrategy strategy)
        {
            if (HasInstance)
            {
                // Only one file strategy is held; registering another replaces it, and nothing
                // happens without an instance.
                Instance.mFileDownloadManager = strategy;
            }
        }
        public static void UnregisterFileDownloadStrategy(IFileDownloadStrategy strategy)
        {
            // Clears the slot only if this strategy still holds it, so a stale unregister cannot
            // drop a newer one.
            if (HasInstance && Instance.mFileDownloadManager == strategy)
            {
                Instance.mFileDownloadManager = null;
            }
        }
        #endregion
        public static void DownloadFile(string fileName, string destinationSubFolder = "", Action<FileDownload> callbackOnBegin = null, Action<string> callbackOnFinished = null)
        {
            if (HasInstance && Instance.mFileDownloadManager != null)
            {
                // Callbacks are registered before LoadAsync so they are in place when loading
                // starts; without a file strategy the call does nothing.
                if (callbackOnFinished != null)
                {
                    Instance.mFileDownloadManager.RegisterOnDownloadCompleted(fileName, callbackOnFinished);
                }

                if (callbackOnBegin != null)
                {
                    Instance.mFileDownloadManager.RegisterOnDownloadBegin(fileName, callbackOnBegin);
                }

                Instance.mFileDownloadManager.LoadAsync(fileName, destinationSubFolder);
            }
        }
        public static DownloadState GetDownloadState(string bundleName)
        {
            // Relies on GetDownloadByName returning NullDownload.Instance rather than null for an
            // unknown name.
            return DownloadManager.GetDownloadByName(bundleName).CurrentState;
        }
        public static IDownload FetchAssetBundle(string bundleName, Action<IDownload> onDownloadFinished = null, int downloadPriority = 0, bool stopLowerPirority = false)
        {
            // The first strategy returning a non-null download takes the request; otherwise
            // NullDownload.Instance is returned instead of null.
            foreach (var strategy in Instance.mDownloadStrategies)
            {
                var download = strategy.FetchAssetBundle(bundleName, onDownloadFinished, downloadPriority, stopLowerPirority);
                if (download != null)
                {
                    return download;
                }
            }
            return NullDownload.Instance;
        }
        public static IDownload GetDownloadByName(string bundleName)
        {
            foreach (var strategy in Instance.mDownloadStrategies)
            {
                var downloaded = strategy.GetDownloadByName(bundleName);
                // Each strategy must return a download here, since its state is read directly; one
                // still NotDownloaded is passed over for the next strategy.
                if (downloaded.CurrentState != DownloadState.NotDownloaded)
                {
                    return downloaded;
                }
            }
            return NullDownload.Instance;
        }
        public static IAssetBundle GetAssetBundleByName(string bundleName)
        {
            return DownloadManager.GetDownloadByName(bundleName).Bundle;
        }
        public static void UnloadAssetBundle(string bundleName)
        {
            DownloadManager.GetDownloadByName(bundleName).Unload();
        }
        #endregion
        #region Private Attributes
        private readonly List<IDownloadStrategy> mDownloadStrategies = new List<IDownloadStrategy>();

        /// <summary>
        /// Empty initial delegates let the forwarders below raise events with no subscribers.
        /// </summary>
        Action<string, IAssetBundle> mAssetBundleDownloadedEvent = delegate { };
        Action<string, IAssetBundle> mAssetBundleUnloadEvent = delegate { };
        #endregion
        #region Private Interface
        /// <summary>
        /// Relays a strategy's event unchanged to the manager's subscribers.
        /// </summary>
        void OnAssetBundleDownloaded(string bundleName, IAssetBundle bundle)
        {
            mAssetBundleDownloadedEvent(bundleName, bundle);
        }
        void OnAssetBundleUnload(string bundleName, IAssetBundle bundle)
        {
            mAssetBundleUnloadEvent(bundleName, bundle);
        }

        IFileDownloadStrategy mFileDownloadManager = null;
        #endregion
    }
    #endregion
}
