using System.IO;
using System;
using CoreEngine;
using CoreEngine.BundleManager;
using UnityEngine;

public class SimpleDownloadController : PersistentSceneSingleton<SimpleDownloadController>
{
    // Name of pref to control clearing the cache on lancing the game
    private const string AutoClearCachePref = "AutoClearCache";
    
    // PlayerPrefs to control enabling bundle monitor
    private const string BundleMonitorPref = "BundleMonitor";

    /// <summary>
    /// This controllers server configuration object.
    /// </summary>
    [SerializeField]
    private ServerConfig mServerConfig;
    
    /// <summary>
    /// This controller's download strategy object.
    /// </summary>
    [SerializeField]
    private DownloadStrategy mDownloadStrategy;
    
    /// <summary>
    /// This controller's file download settings.
    /// </summary>
    [SerializeField]
    private FileDownloadManager mFileDownloadStrategy;

    /// <summary>
    /// Debug bundle monior that can be enabled via cheat menu.
    /// </summary>
    private GameObject mBundleMonitor;

    /// <summary>
    /// Whether the test cheat actions for allocating disk space are shown
    /// </summary>
    private bool mShowDiskSpaceCheats = false;

    /// <summary>
    /// Whether the test cheat actions for allocating cache size are shown
    /// </summary>
    private bool mShowCacheSpaceCheats = false;
    
    
    /// <summary>
    /// Awake this instance and ensure that the controller persists.
    /// </summary>
    public override void Awake()
    {
        // Clear the cache for debug builds if it has been requested
        if (PlayerPrefs.GetInt(AutoClearCachePref, 0) > 0 && Debug.isDebugBuild)
        {
            // Runs only in debug builds and only when the cheat pref is set; it runs before any
            // profile or download setup in Awake.
            Caching.CleanCache();
        }

        // Workaround for initial configuration. If ProfileConfigHelper has been configured by the time this controller is awake,
        // it will use its parameters for the initial profile configuration. If it hasn't been configured
        // (e.g. if we're not launching from the custom launcher scene), an AsyncCallback is set up to do so when
        // the result from TaldavexDexter's client setup is received.
        ProfileConfigHelper.Configure(mServerConfig.SetCurrentProfileByName);

        // The profile log is editor-only because it reads the current build and profile config.
        if (Application.isEditor)
        {
            Debug.Log(string.Format("Bundles loaded from platform {0} and profile {1}",
                                    mServerConfig.CurrentBuildConfig.name, mServerConfig.CurrentProfile.name));
        }

        // Will try to refresh missing sources when a connection is established
        ConnectionDetector.RegisterOnConnectionFoundCallback(() =>
        {
            // The bundle strategy refreshes in a coroutine, while the file manager refresh is
            // called directly.
            StartCoroutine( mDownloadStrategy.RefreshMissingSources() );
            mFileDownloadStrategy.RefreshMissingSources( );
        });

        // Download connection information
        mDownloadStrategy.HasConnection = () => { return NetworkStatusWatcher.NetworkStatus == NetworkStatusWatcher.Status.Full; };

        // The monitor object is always created, which registers its Monitor with the download
        // manager; the pref only controls whether it is shown.
        mBundleMonitor = new GameObject("DebugBundleMonitor", typeof(DebugBundleMonitor));
        mBundleMonitor.SetActive(PlayerPrefs.GetInt(BundleMonitorPref, 0) > 0);

        // Base Awake runs last, after all the setup above.
        base.Awake();
    }

    /// <summary>
    /// Enable this instance by setting up the cheat mode
    /// </summary>
    public void OnEnable()
    {
        CheatMenu.AddToggle("dcAutoClearCache", "Clear cache on launch", 0,
        () =>
        {
            return PlayerPrefs.GetInt(AutoClearCachePref, 0) > 0;
        },
        (val) =>
        {
            PlayerPrefs.SetInt(AutoClearCachePref, val ? 1 : 0);
        } );

        CheatMenu.AddLabel("dcServerKeywords", string.Format("Core: {0}\nCase: {1}", mServerConfig["CommonVersion"], mServerConfig["CaseVersion"]));
        // Shows the 16-bit code from ServerKeywordsCode as four hex digits.
        CheatMenu.AddLabel("dcServerKWCode", string.Format("Code: {0:X4}", ServerKeywordsCode));

        CheatMenu.AddToggle( "dcMonitor", "Bundle monitor", KeyCode.M, () =>
        {
            return mBundleMonitor.activeSelf;
        },
        (val) =>
        {
            PlayerPrefs.SetInt(BundleMonitorPref, val ? 1 : 0);
            mBundleMonitor.SetActive(val);
        } );
        
        CheatMenu.AddToggle( "dcShowSpaceCheats", "Show disk space cheats", 0, () =>
        {
            return mShowDiskSpaceCheats;
        }, ToggleDiskSpaceCheats );

        CheatMenu.AddToggle("dcShowCacheCheats", "Show cache alloc cheats", 0, () => 
        {
            return mShowCacheSpaceCheats;
        }, ToggleCacheSpaceCheats );
    }

    /// <summary>
    /// Void called when we are disabled, make sure to remove cheat mode items
    /// </summary>
    public void OnDisable()
    {
        CheatMenu.RemoveItem( "dcAutoClearCache" );
        CheatMenu.RemoveItem( "dcServerKeywords" );
        CheatMenu.RemoveItem( "dcServerKWCode" );
        CheatMenu.RemoveItem( "dcMonitor" );

        // The cache cheats and the two section toggles are not removed here; only the disk cheat
        // actions are hidden.
        ToggleDiskSpaceCheats( false );
    }

    private void ToggleDiskSpaceCheats( bool show )
    {
        mShowDiskSpaceCheats = show;
        // Steps of 1 MiB, 4 MiB and so on up to 4 GiB, multiplying by 4 each time: 1L<<20, 1L<<22
        // ... 1L<<32, giving 7 actions.
        for ( long step = 1L << 20; step <= 1L << 32; step <<= 2 )
        {
            // A copy made inside the loop so that each delegate captures its own size rather than
            // the shared loop variable.
            var size = step;
            // The item name contains the byte count, so adding and removing always produce the
            // same names.
            var name = string.Format("dcAdd{0:##########}", size);
            if ( show )
            {
                CheatMenu.AddAction( name, string.Format("Alloc {0} on disk", size.ToStorageString() ), 0, delegate {
                    AllocDiskSpace( size );
                });
            }
            else
            {
                CheatMenu.RemoveItem( name );
            }
        }

        if (show)
        {
            CheatMenu.AddAction( "dcFreeDisk", "Free disk data", 0, FreeDiskSpace );
        }
        else
        {
            CheatMenu.RemoveItem("dcFreeDisk");
        }
    }

    private void ToggleCacheSpaceCheats( bool show )
    {
        mShowCacheSpaceCheats = show;
        // Limits go from 64 MiB (1L<<26) to 4 GiB, multiplying by 4 each time, giving 4 actions.
        for ( long step = 1L<<26; step <= 1L<<32; step <<= 2 )
        {
            var size = step;
            var name = string.Format("dcSpace{0:##########}", size);
            if ( show )
            {
                CheatMenu.AddAction( name, string.Format("Limit cache to {0}", size.ToStorageString() ), 0, delegate {
                    LimitCache( size );
                });
            }
            else
            {
                CheatMenu.RemoveItem( name );
            }
        }

        if (show)
        {
            CheatMenu.AddAction( "dcSpaceNoLimit", "No limit for cache", 0, NoLimitCache );
        }
        else
        {
            CheatMenu.RemoveItem("dcSpaceNoLimit");
        }
    }

    /// <summary>
    /// Allocs the disk space.
    /// </summary>
    /// <param name="size">Size.</param>
    private static void AllocDiskSpace( long size )
    {
        // Allocate in temp folder to ensure safe space
        var tempFolder = System.IO.Path.Combine(Application.temporaryCachePath, "FillData");
        if ( !System.IO.Directory.Exists( tempFolder ) )
        {
            System.IO.Directory.CreateDirectory( tempFolder );
        }

        // Byte array small enough to be MB-able
        var tempPath = System.IO.Path.Combine(tempFolder, DateTime.UtcNow.Ticks.ToString());
        Debug.Log( string.Format("Allocating {0} bytes at {1}", size, tempPath ) );
        // The buffer is 10 MiB, written repeatedly; its contents are a repeating 0-255 pattern.
        const int bufferLength = 10 << 20; 
        var buffer = new byte[bufferLength];
        for (int i = 0; i < buffer.Length; i++)
        {
            buffer[i] = (byte)i;
        }

        // Fill the file with our buffer
        var file = File.Create(tempPath);
        try 
        {
            // Setting the length first reserves the full size before the writes.
            file.SetLength(size);
            // Writes whole buffers while at least one full buffer still fits; for 1 MiB none fit
            // and only the remainder write runs.
            for (long i = 0; i <= size - buffer.Length; i += buffer.Length)
            {
                file.Write(buffer, 0, buffer.Length);
            }
            // Writes the remainder, for example 4 GiB modulo 10 MiB, which is 6 MiB; the cast to
            // int is fine because the remainder is below 10 MiB.
            file.Write(buffer, 0, (int)(size % buffer.Length));
            file.Flush();
        }
        finally
        {
            if (file != null) 
            {
                file.Dispose();
            }
        }
    }

    /// <summary>
    /// Frees the disk space.
    /// </summary>
    private static void FreeDiskSpace()
    {
        var tempFolder = System.IO.Path.Combine(Application.temporaryCachePath, "FillData");
        if ( System.IO.Directory.Exists( tempFolder ) )
        {
            // Deletes every fill file in one step, including any from earlier sessions.
            System.IO.Directory.Delete( tempFolder, true );
        }
    }

    /// <summary>
    /// Limits the cache.
    /// </summary>
    /// <param name="size">Size.</param>
    private static void LimitCache( long size )
    {
        Caching.maximumAvailableDiskSpace = size;
    }

    /// <summary>
    /// Nos the limit cache.
    /// </summary>
    private static void NoLimitCache()
    {
        // Int64.MaxValue serves as "no limit".
        Caching.maximumAvailableDiskSpace = Int64.MaxValue;
    }

    public static int ServerKeywordsCode
    {
        get
        {
            int hc = string.Format("{0}|{1}", CoreEngine.SceneSingleton<SimpleDownloadController>.Instance.mServerConfig["CommonVersion"], CoreEngine.SceneSingleton<SimpleDownloadController>.Instance.mServerConfig["CaseVersion"]).GetHashCode();
            // Folds the 32-bit hash into 16 bits, so the code fits in four hex digits.
            return ((hc >> 16) ^ hc) & 0xFFFF;
        }
    }
    
    public static string GetBundleURL()
    {
        if (CoreEngine.SceneSingleton<SimpleDownloadController>.HasInstance)
        {
            foreach (ServerConfig.LocationInfo info in CoreEngine.SceneSingleton<SimpleDownloadController>.Instance.mServerConfig.CurrentBundleLocations)
            {
                if (info.mLocation == ServerConfig.BundleLocation.Network)
                {
                    string[] splitpath = info.mPath.Split(new char[]{'/'});
                    return string.Format("{0}//{1}", splitpath[0], splitpath[2]);
                }
            }
        }
        
        // Returns empty when there is no controller instance or no network location.
        return string.Empty;
    }
}
