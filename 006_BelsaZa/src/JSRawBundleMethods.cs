using CoreEngine.BundleManager;
using UnityEngine;

public class JSRawBundleMethods : RawBundleMethods
{

#region Downloader

        public class Downloader: RawDownloader
        {

            #region private member methods

            /// <summary>
            /// The loader we are using for this bundle
            /// </summary>
            private readonly WWW mLoadBundle;
            #endregion private member methods

            /// <summary>
            /// Initializes a new instance of the <see cref="JSRawBundleMethods.Downloader"/> class.
            /// </summary>
            /// <param name="url">The URL of the bundle we ar downloading.</param>
            /// <param name="version">The version we want to download</param>
            public Downloader(string url, int version)
            {
                // This builds on Unity's own WWW cache, so it ignores the JSCaching layer.
                mLoadBundle = WWW.LoadFromCacheOrDownload(url, version);
            }

            #region RawDownloader

            /// <summary>
            /// Gets a value indicating whether we should keep waiting for the processor of this instance.
            /// </summary>
            /// <value><c>true</c> if keep waiting; otherwise, <c>false</c>.</value>
            public override bool keepWaiting
            {
                get
                {
                    // Keeps a coroutine yielding until the request finishes.
                    return !isDone;
                }
            }

            /// <summary>
            /// Gets the downloaded asset bundle.
            /// </summary>
            /// <value>The asset bundle used by this instance.</value>
            public override AssetBundle assetBundle
            {
                get
                {
                    return mLoadBundle.assetBundle;
                }
            }

            /// <summary>
            /// Gets the error.
            /// </summary>
            /// <value>The error.</value>
            public override string error
            {
                get
                {
                    return mLoadBundle.error;
                }
            }

            /// <summary>
            /// Gets the progress.
            /// </summary>
            /// <value>The progress.</value>
            public override float progress
            {
                get
                {
                    return mLoadBundle.progress;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this instance is done.
            /// </summary>
            /// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
            public override bool isDone
            {
                get
                {
                    return mLoadBundle.isDone;
                }
            }

            /// <summary>
            /// Dispose this instance.
            /// </summary>
            public override void Dispose()
            {
                mLoadBundle.Dispose();
            }
            #endregion RawDownloader
    }
    #endregion Downloader

    /// <summary>
    /// Gets a value indicating whether this <see cref="JSRawBundleMethods"/> is ready.
    /// </summary>
    /// <value><c>true</c> if ready; otherwise, <c>false</c>.</value>
    public override bool ready
    {
        // This reports Unity's Caching state, not JSCaching.
        get { return Caching.ready; }
    }

    /// <summary>
    /// Gets a value indicating whether a verson of a bundle is in chache.
    /// </summary>
    /// <returns><c>true</c> if version is in cache; otherwise, <c>false</c>.</returns>
    /// <param name="url">The url of the bundl to be tested</param>
    /// <param name="version">The version we want to look for</param>
    public override bool IsVersionCached(string url, int version)
    {
        return Caching.IsVersionCached(url, version);
    }

    /// <summary>
    /// Marks a bundle with a URL and version as used.
    /// </summary>
    /// <returns><c>true</c> if the file was cached; otherwise, <c>false</c>.</returns>
    /// <param name="url">Url of the asset bundle to mark as used</param>
    /// <param name="version">The version of the bundle to mark</param>
    public override bool MarkAsUsed(string url, int version)
    {
        return Caching.MarkAsUsed(url, version);
    }
    
    /// <summary>
    /// Cleans the cache.
    /// </summary>
    /// <returns><c>true</c> if the cache was cleaned; <c>false</c> otherwise.</returns>
    public override bool CleanCache()
    {
        return Caching.CleanCache();
    }
    
    /// <summary>
    /// Unload the specified bundle.
    /// </summary>
    /// <param name="bundle">The AssetBundle object to unload</param> 
    /// <param name="unloadAllLoadedObjects"><c>true</c> if all assets loaded from this bundle should be unloaded; otherwise
    /// only the bundle header object will be unloaded.</param>
    public override void Unload(AssetBundle bundle, bool unloadAllLoadedObjects)
    {
        // Goes straight to the bundle, with no temporary-file bookkeeping.
        bundle.Unload(unloadAllLoadedObjects);
    }

    /// <summary>
    /// Loads from cache or downloads the specified bundle
    /// </summary>
    /// <returns>A downloader object for this</returns>
    /// <param name="url">Url of the bundle to download</param>
    /// <param name="version">Version of the bundleto download</param>
    public override RawDownloader LoadFromCacheOrDownload(string url, int version)
    {
        return new Downloader(url, version);
    }

    /// <summary>
    /// Download the specified URL without caching usig the default downloader from Unity3d
    /// </summary>
    /// <param name="url">The URL of the  asset to download</param>
    public override RawDownloader Download(string url)
    {
        // An uncached download goes through the Unity downloader, the same as on other platforms.
        return new UnityRawBundleMethods.Downloader(url);
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="JSRawBundleMethods"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="JSRawBundleMethods"/>.</returns>
    public override string ToString()
    {
        return string.Format("[JSRawBundleMethods: ready={0}]", ready);
    }
}
