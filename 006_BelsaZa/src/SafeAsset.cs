/*
 * Loads a Unity asset by path through DialogHelper.LoadAsset and replaces a missing result where
 * it can. Each constructor tries the primary path, then an optional fallback path, then either a
 * supplied fallback object or the subclass's DefaultAsset placeholder, logging a warning at each
 * miss. The implicit conversion lets the wrapper be passed wherever T is expected. Dispose and the
 * finalizer only drop the reference.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;

public abstract class SafeAsset<T> : IDisposable where T : UnityEngine.Object
{
    protected T asset;
    protected abstract T DefaultAsset();

    public SafeAsset(string assetPath)
    {
        // DefaultAsset is called from this base constructor, before a subclass constructor body
        // runs, so an override cannot rely on fields the subclass sets.
        asset = DialogHelper.LoadAsset<T>(assetPath);
        if (asset == null)
        {
            Debug.LogWarning($"Asset of type {typeof(T)} at path : \"{assetPath}\" was null! creating placeholder.");
            asset = DefaultAsset();
        }
    }

    public SafeAsset(string assetPath, string fallbackPath)
    {
        asset = DialogHelper.LoadAsset<T>(assetPath);
        if (asset == null)
        {
            Debug.LogWarning($"Asset of type {typeof(T)} at path : \"{assetPath}\" was null! using fallback path.");
            asset = DialogHelper.LoadAsset<T>(fallbackPath);
            if (asset == null)
            {
                Debug.LogWarning($"Asset of type {typeof(T)} at fallback path : \"{fallbackPath}\" was null! creating placeholder.");
                asset = DefaultAsset();
            }
        }
    }

    public SafeAsset(string assetPath, T fallbackTexture)
    {
        asset = DialogHelper.LoadAsset<T>(assetPath);
        if (asset == null)
        {
            Debug.LogWarning($"Asset of type {typeof(T)} at path : \"{assetPath}\" was null! using fallback texture.");
            // If the supplied fallback is itself null, asset stays null.
            asset = fallbackTexture;
        }
    }

    public SafeAsset(string assetPath, string fallbackPath, T fallbackTexture)
    {
        asset = DialogHelper.LoadAsset<T>(assetPath);
        if (asset == null)
        {
            Debug.LogWarning($"Asset of type {typeof(T)} at path : \"{assetPath}\" was null! using fallback path.");
            asset = DialogHelper.LoadAsset<T>(fallbackPath);
            if (asset == null)
            {
                Debug.LogWarning($"Asset of type {typeof(T)} at fallback path : \"{fallbackPath}\" was null! using fallback texture.");
                asset = fallbackTexture;
            }
        }
    }
    
    ~SafeAsset()
    {
        asset = null;
    }
    
    public void Dispose()
    {
        asset = null;
    }

    
    public static implicit operator T(SafeAsset<T> self)
    {
        // Converting a null wrapper throws NullReferenceException.
        return self.asset;
    }
}
