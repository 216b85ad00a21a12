/*
 * Contract for a bundle download source: a priority, known bundles by name, downloaded and unload
 * events, lookup of a download, and a fetch with a callback and a priority.
 */
using System;
using System.Collections.Generic;

namespace CoreEngine.BundleManager 
{
    public interface IDownloadStrategy {
        int Priority { get; }
        bool Initialized { get; }
        IDictionary<string, IDownload> KnownBundles { get; }

        event Action<string, IAssetBundle> AssetBundleDownloadedEvent;
        event Action<string, IAssetBundle> AssetBundleUnloadEvent;

        IDownload GetDownloadByName(string bundleName);
        IDownload FetchAssetBundle(string bundleName, Action<IDownload> onDownloadFinished, int downloadPriority, bool stopLowerPirority);
    }

}
