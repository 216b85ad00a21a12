/*
 * Base for asset-loader handlers that serve assets from downloaded asset bundles. While enabled,
 * the handler is registered with AssetLoader and keeps a TBundle wrapper, keyed by bundle name,
 * for each bundle DownloadManager reports. Unload events remove the wrapper. Each lookup passes a
 * type check and then a load or instantiate capability check, both supplied by the subclass. It
 * then asks the tracked bundles in turn and returns the first hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreEngine.BundleManager
{
    public abstract class BaseAssetLoader<TBundle> : MonoBehaviour, IAssetLoaderHandler
        where TBundle : BaseAssetLoader<TBundle>.IBundle, new()
    {
        [SerializeField]
        [ToolTip("Higher values are handled first")]
        private int mPriority;
        public int Priority { get { return mPriority; } }

        private Dictionary<string, TBundle> mLoadedBundles = new Dictionary<string, TBundle>();

        /// <summary>
        /// Registration and the download hook are paired with OnDisable, the unload hook with
        /// OnDestroy; bundles downloaded while disabled are never tracked.
        /// </summary>
        public void OnEnable()
        {
            AssetLoader.RegisterAssetLoaderHandler(this);
            DownloadManager.AssetBundleDownloadedEvent += OnAssetBundleDownloaded;
            // Removing first keeps a re-enable from subscribing twice. The handler stays
            // subscribed through OnDisable, so unloads are still dropped while disabled.
            DownloadManager.AssetBundleUnloadEvent -= OnAssetBundleWillUnload;
            DownloadManager.AssetBundleUnloadEvent += OnAssetBundleWillUnload;
        }

        public void OnDisable()
        {
            DownloadManager.AssetBundleDownloadedEvent -= OnAssetBundleDownloaded;
            AssetLoader.UnregisterAssetLoaderHandler(this);
        }

        public void OnDestroy()
        {
            DownloadManager.AssetBundleUnloadEvent -= OnAssetBundleWillUnload;
        }

        public bool TryLoadAsset<T>(string assetName, out T asset) where T : UnityEngine.Object
        {
            if (SupportsType(typeof(T)))
            {
                // A supported type with loading switched off fails at once without consulting any
                // bundle.
                if (!SupportLoad)
                {
                    asset = default(T);
                    return false;
                }

                // Dictionary enumeration order is unspecified, so if several bundles hold the same
                // asset name, which one answers is not defined.
                foreach (var loaded in mLoadedBundles)
                {
                    TBundle bundle = loaded.Value;
                    if (bundle.TryLoadAsset(assetName, out asset))
                    {
                        return true;
                    }
                }
            }

            // Reached both for unsupported types and when no bundle has the asset.
            asset = default(T);
            return false;
        }

        public bool TryLoadAssetAsync<T>(string assetName, out AsyncResourceRequest assetRequest) where T : UnityEngine.Object
        {
            if (SupportsType(typeof(T)))
            {
                if (!SupportLoad)
                {
                    assetRequest = null;
                    return false;
                }

                foreach (var loaded in mLoadedBundles)
                {
                    TBundle bundle = loaded.Value;
                    if (bundle.TryLoadAssetAsync<T>(assetName, out assetRequest))
                    {
                        return true;
                    }
                }
            }

            assetRequest = null;
            return false;
        }

        public bool TryInstantiateAsset<T>(string assetName, out T asset) where T : UnityEngine.Object
        {
            if (SupportsType(typeof(T)))
            {
                if (!SupportInstantiate)
                {
                    asset = default(T);
                    return false;
                }

                foreach (var loaded in mLoadedBundles)
                {
                    TBundle bundle = loaded.Value;
                    if (bundle.TryInstantiateAsset(assetName, out asset))
                    {
                        return true;
                    }
                }
            }

            asset = default(T);
            return false;
        }

        protected abstract bool SupportsType(Type type);
        protected abstract bool SupportLoad { get; }
        protected abstract bool SupportInstantiate { get; }

        private void OnAssetBundleDownloaded(string bundleName, IAssetBundle assetBundle)
        {
            // The new() constraint gives each download a fresh wrapper, and Init binds it to the
            // bundle before any lookup uses it.
            TBundle bundle = new TBundle();
            bundle.Init(assetBundle);

            // Add throws if a bundle name arrives again before its unload event removes it.
            mLoadedBundles.Add(bundleName, bundle);
        }

        private void OnAssetBundleWillUnload(string bundleName, IAssetBundle assetBundle)
        {
            // Removing an untracked name is a no-op.
            mLoadedBundles.Remove(bundleName);
        }

        /// <summary>
        /// Contract for the per-bundle wrapper; each lookup reports success through its return
        /// value and output parameter.
        /// </summary>
        public interface IBundle
        {
            bool TryLoadAsset<T>(string assetName, out T asset) where T : UnityEngine.Object;
            bool TryLoadAssetAsync<T>(string assetName, out AsyncResourceRequest assetRequest) where T : UnityEngine.Object;
            bool TryInstantiateAsset<T>(string assetName, out T asset) where T : UnityEngine.Object;

            void Init(IAssetBundle assetBundle);
        }
    }
}
