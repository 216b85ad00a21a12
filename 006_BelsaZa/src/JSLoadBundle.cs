/*
 * Gives a WWW-like loader whose work lives in an iterator: each read of isDone advances it by one
 * step. The iterator waits for JSCaching, downloads the bundle if it is not cached, and then loads
 * it from the cache. Native callbacks find their instance through a GCHandle that is passed as a
 * pointer.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using AOT;
using UnityEngine;

public class JSLoadBundle: IDisposable
{
    int mBundleVersion;
    IEnumerator mCoroutine;
    bool mDownloadDone;

    delegate void DownloadDelegate(IntPtr selfPtr, bool success, int length);
    delegate void ProgressDelegate(IntPtr selfPtr, float progress);

    static void JSBundleDownload(string url, int version, IntPtr nativePtr, DownloadDelegate callback, ProgressDelegate progress)
    {
        // Reports failure at once with length 0, so DownloadBundle returns with mDownloadDone and
        // error already set.
        callback(nativePtr, false, 0);
    }

    JSLoadBundle(string url, int version)
    {
        this.url = url;
        mBundleVersion = version;
        mCoroutine = LoadFromCacheOrDownloadCoroutine();
    }

    public string error { get; private set; }

    public string url { get; set; }

    public AssetBundle assetBundle { get; private set; }

    public bool isDone {
        // Every read runs one MoveNext, so the loader only makes progress while it is polled, e.g.
        // once per frame. Once the iterator has finished, every read returns true.
        get { return !mCoroutine.MoveNext(); }
    }

    public float progress { get; private set; }

    public static JSLoadBundle LoadFromCacheOrDownload(string url, int version)
    {
        return new JSLoadBundle(url, version);
    }

    public void Dispose()
    {
        assetBundle = null;
    }

    IEnumerator LoadFromCacheOrDownloadCoroutine()
    {
        while (!JSCaching.ready)
        {
            yield return null;
        }

        if (!JSCaching.IsVersionCached(url, mBundleVersion))
        {
            // Download
            mDownloadDone = false;
            DownloadBundle();
            while (!mDownloadDone)
            {
                yield return null;
            }
        }

        if (string.IsNullOrEmpty(error))
        {
            AssetBundle bundle = null;
            var loadCoroutine = JSCaching.LoadAssetBundle(url, mBundleVersion, b => bundle = b);
            // The inner iterator is stepped by hand, so its onBundle callback runs inside one of
            // these MoveNext calls.
            while (loadCoroutine.MoveNext())
            {
                yield return null;
            }

            if (bundle == null)
            {
                error = "Failed to load bundle";
            }
            else
            {
                assetBundle = bundle;
            }
        }
    }

    void DownloadBundle()
    {
        // The handle keeps the instance reachable while the native side holds its pointer.
        // OnDownloadFinished frees it, while OnProgress only reads it.
        var gch = GCHandle.Alloc(this);
        JSBundleDownload(url, mBundleVersion, (IntPtr) gch, OnDownloadFinished, OnProgress);
    }

    [MonoPInvokeCallback(typeof(DownloadDelegate))]
    static void OnDownloadFinished(IntPtr selfPtr, bool success, int length)
    {
        var gch = (GCHandle) selfPtr;
        var instance = gch.Target as JSLoadBundle;
        gch.Free();

        instance.mDownloadDone = true;
        instance.progress = 1.0f;
        if (!success)
        {
            instance.error = string.Format("Failed to download {0}", instance.url);
        }
        else
        {
            // Recording the length makes IsVersionCached true, which lets the load step find the
            // bundle.
            JSCaching.MarkAsCached(instance.url, instance.mBundleVersion, length);
        }
    }

    [MonoPInvokeCallback(typeof(ProgressDelegate))]
    static void OnProgress(IntPtr selfPtr, float progress)
    {
        var gch = (GCHandle) selfPtr;
        var instance = gch.Target as JSLoadBundle;
        instance.progress = progress;
    }
}
