using System.Collections.Generic;
using CoreEngine.BundleManager;
using UnityEngine;

/// <summary>
/// Simple on-screen monitor of the bundle downloads
/// </summary>
public class DebugBundleMonitor : MonoBehaviour
{
    /// <summary>
    /// The monitor we use to monitor downloads
    /// </summary>
    private Monitor mMonitor;

    /// <summary>
    /// Used to scroll the log window
    /// </summary>
    private Vector2 mScrollPosition;

    /// <summary>
    /// Background style to use for our GUI
    /// </summary>
    private GUIStyle mBackground;

    /// <summary>
    /// Font style to use for our GUI
    /// </summary>
    private GUIStyle mFont;

#region MonoBehaviour

    /// <summary>
    /// Initialization
    /// </summary>
    public void Awake()
    {
        // Setup the monitor
        mMonitor = new Monitor();
        // The monitor object must outlive scene loads because it stays registered with the
        // download manager for the whole session.
        DontDestroyOnLoad(gameObject);

        // Register the monitors with the download manager so that we can monitor things when we want to, if we
        // don't do this the download manager won't call the methods and as a result won't notify us
        DownloadManager.BundleMonitors.Add(mMonitor);

        // Setup the background for the GUI and font, this is pretty straight forward, first is create a 
        // Texture2D set the color to something with alpha and apply when done, we cannot generate MipMaps as this
        // not the texture is too small
        var backgroundTexture = new Texture2D(1, 1);
        // Half-alpha black so the log stays readable without hiding the game underneath.
        backgroundTexture.SetPixel(0, 0, new Color(0, 0, 0, 0.5f));
        // No mipmaps are generated for a 1x1 texture, and making it no longer readable frees the
        // CPU copy once it is uploaded.
        backgroundTexture.Apply(false, true);

        // Create the style and attach the texture
        mBackground = new GUIStyle()
        {
            normal =
            {
                background = backgroundTexture
            }
        };

        // Font style to set the initial size of the font
        mFont = new GUIStyle()
        {
            fontSize = 10
        };
    }

    /// <summary>
    /// Called when we need to display a GUI, this method is a very basic monitor of the bundle downloads, this method
    /// can safely be called as often as possible as we don't generate any garbage.
    /// </summary>
    public void OnGUI()
    {
        // First everything needs to go into a box, we we calculate the height assuming there will always be
        // 25% of the screen, whatever the scroll view needs its free to determine its height.
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height * 0.25f), mBackground);

        // The cache and disk summary row sits above the scroll view, so it stays visible while the
        // bundle list scrolls.
        GUILayout.BeginHorizontal();
        {
            // Caching.maximumAvailableDiskSpace can be set to Int64.MaxValue by the no-limit
            // cheat, so this figure may be very large.
            GUILayout.Label(string.Format("Cache: {0}/{1} ({2} free)", Caching.spaceOccupied.ToStorageString(),
                                          Caching.maximumAvailableDiskSpace.ToStorageString(), Caching.spaceFree.ToStorageString()));
            GUILayout.Label(string.Format("Disk: {0} free",
                                          DiskSpaceUtils.AvailableDiskSpace.ToStorageString()));
        }
        GUILayout.EndHorizontal();

        // Place everything into a scroll view
        mScrollPosition = GUILayout.BeginScrollView(mScrollPosition, false, true);
        {

            // Get a list of all the known bundles and then sort them based on priority and readyness
            var knownBundles = DownloadManager.KnownBundles.Values;
            // Only bundles the download manager still knows about are listed; statuses for bundles
            // it no longer reports stay in the dictionary but are not drawn.
            var sortedList = new List<Monitor.BundleStatus>(knownBundles.Count);
            foreach (var download in knownBundles)
            {
                // A bundle can be known before the monitor has received any callback for it, so it
                // is skipped until a status exists.
                if (mMonitor.mBundleStatus.ContainsKey(download))
                {
                    sortedList.Add(mMonitor.mBundleStatus[download]);
                }
            }
            // Sort order comes from StatusSort: loaded first, then higher state value, then
            // cached, then by name.
            sortedList.Sort(StatusSort);

            // Now add each one to the view
            foreach (var status in sortedList)
            {
                // One font style is shared by every row, so the colour must be set again before
                // each row is drawn.
                mFont.normal.textColor = GetColorFor(status.state);
                GUILayout.BeginHorizontal();
                {
                    // Fixed-width empty labels keep the columns aligned when a flag is off.
                    GUILayout.Label(status.loaded ? "L" : string.Empty, mFont, GUILayout.MinWidth(10));
                    GUILayout.Label(status.cached ? "C" : string.Empty, mFont, GUILayout.MinWidth(10));
                    // The error text is shown only while the state is Error, even though the
                    // status keeps its last error after the state changes.
                    GUILayout.Label(string.Format("{0} {1} {2}", status.version, status.name,
                                                  status.state == DownloadState.Error ? status.error : string.Empty), mFont);
                    GUILayout.FlexibleSpace();
                    // The source has the bundle file name removed in OnNewBundle, so only the
                    // location is shown here.
                    GUILayout.Label(string.Format("{0} ({1})", status.source, status.totalBytes.ToStorageString()), mFont);
                }
                GUILayout.EndHorizontal();
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

#endregion MonoBehaviour

    /// <summary>
    /// Maps each download state to a row colour; any state not listed falls back to black.
    /// </summary>
    private static Color GetColorFor(DownloadState state)
    {
        switch (state)
        {
            case DownloadState.NotReady:
                return Color.white;
            case DownloadState.Connecting:
                return Color.blue;
            case DownloadState.Caching:
                return Color.cyan;
            case DownloadState.Caching2:
                return Color.magenta;
            case DownloadState.Downloaded:
                return Color.green;
            case DownloadState.LoadAssets:
                return Color.yellow;
            case DownloadState.Error:
                return Color.red;
            default:
                return Color.black;
        }
    }

    /// <summary>
    /// Sort 2 bundles based on attributes
    /// </summary>
    /// <returns>Return -1 if a before b, 1 if a after b and 0 if same pos</returns>
    /// <param name="a">The status of bundle A</param>
    /// <param name="b">The status of bundle B</param>
    private static int StatusSort(Monitor.BundleStatus a, Monitor.BundleStatus b)
    {
        // Loaded bundles always come first, whatever their state.
        if (a.loaded != b.loaded)
        {
            return a.loaded ? -1 : 1;
        }
        if (a.state != b.state)
        {
            // This depends on the numeric order of DownloadState: a larger value sorts earlier, so
            // reordering the enum changes the display order.
            return a.state > b.state ? -1 : 1;
        }
        if (a.cached != b.cached)
        {
            return a.cached ? -1 : 1;
        }
        // Ordinal and culture rules come from string.Compare defaults; null names sort before
        // non-null ones.
        return string.Compare(a.name, b.name);
    }

    /// <summary>
    /// DebugBundleMonitor.Monitor An internal monitor used to monitor what the download manager does
    /// </summary>
    private class Monitor : BundleMonitor
    {

#region BundleStatus

        /// <summary>
        /// DebugBundleMonitor.Monitor.BundleStatus Wrapper for the download status
        /// </summary>
        internal class BundleStatus
        {
            /// <summary>
            /// The name field
            /// </summary>
            public string name;

            /// <summary>
            /// The source field
            /// </summary>
            public string source;

            /// <summary>
            /// The version field
            /// </summary>
            public BundleVersion version;

            /// <summary>
            /// The loaded field
            /// </summary>
            public bool loaded;

            /// <summary>
            /// The state field
            /// </summary>
            public DownloadState state;

            /// <summary>
            /// The cached field
            /// </summary>
            public bool cached;

            /// <summary>
            /// The total bytes field
            /// </summary>
            public long totalBytes;

            /// <summary>
            /// The error field
            /// </summary>
            public string error;

        }
#endregion BundleStatus

        /// <summary>
        /// The status for each bundle
        /// </summary>
        internal IDictionary<IDownload, BundleStatus> mBundleStatus =
            new Dictionary<IDownload, BundleStatus>();

#region BundleMonitor

        /// <summary>
        /// Called when we discover a bundle
        /// </summary>
        /// <param name="bundle">The bundle that was discovered</param>
        /// <param name="name">The name of the bundle</param>
        /// <param name="source">Te source of the bundle</param>
        /// <param name="version">The version we are using for this bundle</param>
        public override void OnNewBundle(IDownload bundle, string name, string source, BundleVersion version)
        {
            // StatusFor creates the entry when missing, so every callback also works for a bundle
            // that has not been announced yet.
            var item = StatusFor(bundle);
            item.name = name;
            item.source = source.Replace(string.Format("/{0}.unity3d", name), string.Empty);
            item.version = version;
            // TotalBytes is read once, when the bundle is discovered, and is not refreshed
            // afterwards.
            item.totalBytes = bundle.TotalBytes;
        }

        /// <summary>
        /// Called when a bundle has been loaded
        /// </summary>
        /// <param name="bundle">The bundle that is now loaded</param>
        public override void OnBundleLoaded(IDownload bundle)
        {
            StatusFor(bundle).loaded = true;
        }

        /// <summary>
        /// Called when a bundle is unloaded
        /// </summary>
        /// <param name="bundle">The bundle that unloaded</param>
        public override void OnBundleUnloaded(IDownload bundle)
        {
            StatusFor(bundle).loaded = false;
        }

        /// <summary>
        /// Called when a bundle changes state
        /// </summary>
        /// <param name="bundle">The bundle that we are sending notifications about</param>
        /// <param name="state">The state we transitioned to</param>
        public override void OnBundleStateChanged(IDownload bundle, DownloadState state)
        {
            StatusFor(bundle).state = state;
        }

        /// <summary>
        /// Called when a bundle is cached on the device
        /// </summary>
        /// <param name="bundle">The bundle that was cached</param>
        public override void OnBundleCached(IDownload bundle)
        {
            StatusFor(bundle).cached = true;
        }

        /// <summary>
        /// Called when a bundle has been removed from the cache
        /// </summary>
        /// <param name="bundle">The bundle that was removed</param>
        public override void OnBundleUncached(IDownload bundle)
        {
            StatusFor(bundle).cached = false;
        }

        /// <summary>
        /// Called when an error happens during the download
        /// </summary>
        /// <param name="bundle">The bundle that being downloaded when the error occurred</param>
        /// <param name="errorType">The error we discovered</param>
        /// <param name="request">The downloader object</param>
        public override void OnBundleDownloadError(IDownload bundle, DownloadError errorType, RawDownloader request)
        {
            // Any error type not listed in the switch keeps this default message.
            string message = "Unknown error.";
            switch (errorType)
            {
                case DownloadError.NullWWW:
                    message = "WWW is null.";
                    break;
                case DownloadError.NoInternet:
                    message = "No internet connection.";
                    break;
                case DownloadError.Generic:
                    // Only the Generic case reads the request, so the other error types do not
                    // need it.
                    message = request.error;
                    break;
            }

            // The error is stored without changing the state; the row shows it only once
            // OnBundleStateChanged reports Error.
            StatusFor(bundle).error = message;
            Debug.LogError("Error on download of bundle: " + bundle + " Error = " + message);
        }

#endregion BundleMonitor

        /// <summary>
        /// Get the status object for a given bundle
        /// </summary>
        /// <param name="bundle">The bundle to et the status for</param>
        /// <returns>The status for the bundle</returns>
        private BundleStatus StatusFor(IDownload bundle)
        {
            if (!mBundleStatus.ContainsKey(bundle))
            {
                // The default name is the bundle's ToString until OnNewBundle supplies the real
                // name.
                mBundleStatus[bundle] = new BundleStatus { name = bundle.ToString() };
            }
            return mBundleStatus[bundle];
        }
    }
}
