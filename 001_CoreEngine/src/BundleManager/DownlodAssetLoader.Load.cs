using UnityEngine;

namespace CoreEngine.BundleManager
{
    public partial class DownlodAssetLoader
    {
        /// <summary>
        /// Fails with a warning if the bundle is not loaded or lacks the asset; it also fails when
        /// the bundle holds no asset of that name and type.
        /// </summary>
        private static bool TryLoadAsset<T>(string bundleName, string assetName, out T asset) where T : Object
        {
            var assetBundle = DownloadManager.GetAssetBundleByName(bundleName);
            if (assetBundle == null)
            {
                Debug.LogWarning(string.Format(
                    "Asset bundle '{0}' not loaded yet.  Try to load it first using 'FetchAssetBundleByAssetName'.",
                    bundleName));

                asset = null;
                return false;
            }

            if (!assetBundle.Contains(assetName))
            {
                Debug.LogWarning(string.Format(
                    "Asset bundle '{0}' does not contain asset named '{1}'.",
                    bundleName, assetName));

                asset = null;
                return false;
            }

            asset = assetBundle.Load(assetName, typeof(T)) as T;
            return asset != null;
        }

        /// <summary>
        /// Loads the asset as above and hands back a copy of it.
        /// </summary>
        private static bool TryInstantiateAsset<T>(string bundleName, string assetName, out T asset) where T : Object
        {
            T original;
            if (!TryLoadAsset(bundleName, assetName, out original))
            {
                asset = null;
                return false;
            }

            asset = Instantiate(original) as T;
            return asset != null;
        }
    }
}
