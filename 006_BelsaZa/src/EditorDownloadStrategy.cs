using System;
using System.Collections.Generic;
using CoreEngine;
using CoreEngine.BundleManager;
using UnityEngine;

/// <summary>
/// EditorDownloadStrategy Editor only bundle downloader
/// </summary>
public class EditorDownloadStrategy: MonoBehaviour, IDownloadStrategy
{
    /// <summary>
    /// Used to load assets out of the bundles we find in the editor, no matter what mode we are working with
    /// </summary>
    [SerializeField]
    private EditorAssetLoader mEditorAssetLoader;

    /// <summary>
    /// Priority of this strategy, higher values are handled first
    /// </summary>
    [SerializeField, ToolTip("Higher values are handled first")]
    private int mPriority = 100;

    /// <summary>
    /// Used to simulate a download starting, this is important as without this download completing
    /// </summary>
    [SerializeField, ToolTip("Time to download")]
    private float mDownloadDelay = 1.0f;

    #region IDownloadStrategy members

    /// <summary>
    /// Notification when an asset bundle has been successfully downloaded
    /// </summary>
    public event Action<string, IAssetBundle> AssetBundleDownloadedEvent
    {
        // The add and remove handlers are empty, so subscribers are dropped and this strategy
        // never raises these events.
        add { }
        remove { }
    }

    /// <summary>
    /// Notification when an asset bundle has been successfully unloaded
    /// </summary>
    public event Action<string, IAssetBundle> AssetBundleUnloadEvent
    {
        add { }
        remove { }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="EditorDownloadStrategy"/> is initialized.
    /// </summary>
    /// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
    public bool Initialized
    {
        get
        {
            // Always reports ready, so callers never wait on this strategy.
            return true;
        }
    }

    /// <summary>
    /// Gets the priority of this strategy
    /// </summary>
    public int Priority
    {
        // Returns Int32.MinValue and ignores the serialized mPriority, so this strategy always
        // ranks below any other.
        get { return Int32.MinValue; }
    }

    /// <summary>
    /// Gets the known bundles.
    /// </summary>
    /// <value>The known bundles.</value>
    public IDictionary<string, IDownload> KnownBundles
    {
        get
        {
            // A fresh empty dictionary is returned on every call, so entries added to it are lost.
            return new Dictionary<string, IDownload>();
        }
    }

    /// <summary>
    /// The bundle monitor to sue for this running bundle manager 
    /// </summary>
    public BundleMonitor Monitor
    {
        // The setter discards the monitor, so no monitor callbacks ever come from this strategy.
        set
        { }
    }

    /// <summary>
    /// Gets the download for a bundle
    /// </summary>
    /// <returns>The download for the bundle</returns>
    /// <param name="bundleName">The bundle name to look for</param>
    public IDownload GetDownloadByName(string bundleName)
    {
        // Every lookup returns the shared NullDownload instance, whatever the name.
        return NullDownload.Instance;
    }

    /// <summary>
    /// Fetch asset bundle with the specified downloadpriority and stopLowerPriority.
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="bundleName">Bundle name.</param>
    /// <param name="onDownloadFinished">On download finished.</param>
    /// <param name="downloadPriority">Download priority.</param>
    /// <param name="stopLowerPirority">If set to <c>true</c> stop other downloads.</param>
    public IDownload FetchAssetBundle(string bundleName, Action<IDownload> onDownloadFinished, int downloadPriority, bool stopLowerPirority)
    {
        // Return the null one here
        return NullDownload.Instance;
    }

#endregion
}
