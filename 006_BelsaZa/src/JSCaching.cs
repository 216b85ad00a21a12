/*
 * Keeps a static table of cached bundles, keyed "name#version" with their byte lengths, and loads
 * a cached bundle by having the JS-side routine write it to a file under /tmp, which is then
 * opened with AssetBundle.LoadFromFile. The first read of ready starts Init, which empties Unity's
 * cache and fills the table from the JS-side listing. Callers poll ready before relying on the
 * table. Opened bundles are tracked so that Unload can delete their temp files.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text.RegularExpressions;

using AOT;
using UnityEngine;

public static class JSCaching
{
    static bool mInitializing;

    static bool mReady;
    static Dictionary<string, int> mCachedBundles = new Dictionary<string, int>();
    /// <summary>
    /// Holds the temp file paths whose load is still pending; OnBundleLoaded removes each path, and
    /// LoadAssetBundle waits until its own path is gone.
    /// </summary>
    static HashSet<string> mLoading = new HashSet<string>();
    static Dictionary<AssetBundle, string> mBundleFileMapping = new Dictionary<AssetBundle, string>();

    delegate void BundleRemovedDelegate(string name, int version);
    delegate void ListCacheEntryDelegate(string name, int version, int length);
    delegate void BundleLoadedDelegate(string file);

    static void JSBundleSetRemovedDelegate(BundleRemovedDelegate callback)
    {
    }

    static void JSBundleListCachedEntries(ListCacheEntryDelegate callback)
    {
        // OnCacheEntry treats a null name as the end of the listing, so this call makes the cache
        // ready at once.
        callback(null, 0, 0);
    }

    static void JSBundleClearCache()
    {
    }

    static void JSBundleTouch(string name, int version)
    {
    }

    static void JSBundleLoadToFile(string name, int version, string target, BundleLoadedDelegate callback)
    {
        // The target path is passed back so that OnBundleLoaded clears the pending load for it.
        callback(target);
    }

    static void JSBundleSetMaximumCache(long cache)
    {
        Caching.maximumAvailableDiskSpace = cache;
    }

    static long JSBundleGetMaximumCache()
    {
        return Caching.maximumAvailableDiskSpace;
    }

    public static bool ready
    {
        get
        {
            if (mReady)
            {
                return true;
            }

            // The read that starts Init still returns false, even when Init completes at once, so
            // callers see true only on their next poll.
            if (!mInitializing)
            {
                Init();
            }

            return false;
        }
    }

    public static long spaceOccupied
    {
        get
        {
            if (!ready)
            {
                // The -1 means not ready; spaceFree then reports one more than the maximum, e.g.
                // 1000 - (-1) = 1001.
                return -1;
            }

            long size = 0;
            foreach (var pair in mCachedBundles)
            {
                size += pair.Value;
            }

            return size;
        }
    }

    public static long spaceFree
    {
        get
        {
            return maximumAvailableDiskSpace - spaceOccupied;
        }
    }

    public static long maximumAvailableDiskSpace
    {
        get { return JSBundleGetMaximumCache(); }
        set { JSBundleSetMaximumCache(value); }
    }

    public static bool IsVersionCached(string url, int version)
    {
        var key = KeyFromURLVersion(url, version);
        // Only the in-memory table is checked, so before the listing arrives every bundle reads as
        // not cached.
        return mCachedBundles.ContainsKey(key);
    }

    public static bool CleanCache()
    {
        if (!ready)
        {
            return false;
        }

        JSBundleClearCache();
        mCachedBundles.Clear();
        return true;
    }

    public static void Unload(AssetBundle bundle, bool unloadAllLoadedObjects)
    {
        if (mBundleFileMapping.ContainsKey(bundle))
        {
            var file = mBundleFileMapping[bundle];
            // The temp file written by LoadAssetBundle is deleted before the bundle is unloaded.
            File.Delete(file);
            mBundleFileMapping.Remove(bundle);
        }

        bundle.Unload(unloadAllLoadedObjects);
    }

    public static bool MarkAsUsed(string url, int version)
    {
        if (!IsVersionCached(url, version))
        {
            return false;
        }

        JSBundleTouch(NameFromURL(url), version);
        return true;
    }

    internal static IEnumerator LoadAssetBundle(string url, int version, Action<AssetBundle> onBundle)
    {
        var key = KeyFromURLVersion(url, version);
        if (!IsVersionCached(url, version))
        {
            onBundle(null);
            yield break;
        }

        Directory.CreateDirectory("/tmp");
        // A bundle at version 3 is written to a path such as /tmp/chars.unity3d#3.
        var file = Path.Combine("/tmp", key);
        mLoading.Add(file);
        JSBundleLoadToFile(NameFromURL(url), version, file, OnBundleLoaded);

        while (mLoading.Contains(file))
        {
            yield return null;
        }

        // If the file is missing after the callback, the key is dropped, so IsVersionCached is
        // false and the next request downloads again.
        if (!File.Exists(file))
        {
            Debug.Log("Failed to load " + key);
            mCachedBundles.Remove(key);
            onBundle(null);
            yield break;
        }

        var bundle = AssetBundle.LoadFromFile(file);
        if (bundle != null)
        {
            mBundleFileMapping[bundle] = file;
        }
        onBundle(bundle);
    }

    internal static void MarkAsCached(string url, int version, int length)
    {
        mCachedBundles[KeyFromURLVersion(url, version)] = length;
    }

    static string NameFromURL(string url)
    {
        var regex = new Regex(@"(?:/|^)([^/?#]+)[^/]*$");
        var match = regex.Match(url);
        return match.Success ? match.Groups[1].Value : null;
    }

    static string KeyFromURLVersion(string url, int version)
    {
        var name = NameFromURL(url);
        return KeyFromNameVersion(name, version);
    }

    static string KeyFromNameVersion(string name, int version)
    {
        return string.Format("{0}#{1}", name, version);
    }

    static void Init()
    {
        mInitializing = true;
        Caching.CleanCache();
        JSBundleSetRemovedDelegate(OnBundleRemoved);
        JSBundleListCachedEntries(OnCacheEntry);
    }

    [MonoPInvokeCallback(typeof(ListCacheEntryDelegate))]
    static void OnCacheEntry(string name, int version, int length)
    {
        // An empty name marks the end of the listing, and only then does ready become true.
        if (string.IsNullOrEmpty(name))
        {
            mReady = true;
            mInitializing = false;
            return;
        }

        mCachedBundles[KeyFromNameVersion(name, version)] = length;
    }

    [MonoPInvokeCallback(typeof(BundleLoadedDelegate))]
    static void OnBundleLoaded(string file)
    {
        mLoading.Remove(file);
    }

    [MonoPInvokeCallback(typeof(BundleRemovedDelegate))]
    static void OnBundleRemoved(string name, int version)
    {
        mCachedBundles.Remove(KeyFromNameVersion(name, version));
    } 
}
