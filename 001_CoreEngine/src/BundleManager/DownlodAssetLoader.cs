/*
 * Resolves asset requests against bundles that DownloadManager has already downloaded. While
 * enabled it registers itself with AssetLoader; each public Try method finds the first completed
 * bundle that contains the asset name and passes that bundle's name to an operation-specific
 * helper.
 */
using UnityEngine;

namespace CoreEngine.BundleManager
{
    public partial class DownlodAssetLoader : MonoBehaviour, IAssetLoaderHandler
    {
        /// <summary>
        /// Shown through Priority to the AssetLoader that this handler registers with.
        /// </summary>
        [SerializeField]
        [ToolTip("Higher values are handled first")]
        private int mPriority;

        public int Priority
        {
            get { return mPriority; }
        }

        public void OnEnable()
        {
            AssetLoader.RegisterAssetLoaderHandler(this);
        }

        public void OnDisable()
        {
            AssetLoader.UnregisterAssetLoaderHandler(this);
        }

        public bool TryLoadAsset<T>(string assetName, out T asset) where T : Object
        {
            return TryAction<T, T>(assetName, out asset, TryLoadAsset<T>);
        }

        public bool TryInstantiateAsset<T>(string assetName, out T asset) where T : Object
        {
            return TryAction<T, T>(assetName, out asset, TryInstantiateAsset<T>);
        }

        public bool TryLoadAssetAsync<T>(string assetName, out AsyncResourceRequest assetRequest) where T : Object
        {
            return TryAction<T, AsyncResourceRequest>(assetName, out assetRequest, TryLoadAssetAsync<T>);
        }

        /// <summary>
        /// The first completed bundle containing the name wins, in the enumeration order of
        /// KnownBundles; when none matches, the result is the default value and false.
        /// </summary>
        private static bool TryAction<TIn, TOut>(string assetName, out TOut outVal, TryActionFn<TOut> fn)
            where TIn : UnityEngine.Object
        {
            foreach (var bundleEntry in DownloadManager.KnownBundles)
            {
                if (bundleEntry.Value.IsCompleted && bundleEntry.Value.Bundle.Contains(assetName))
                    return fn(bundleEntry.Key, assetName, out outVal);
            }

            outVal = default(TOut);
            return false;
        }


        /// <summary>
        /// Both failure paths log a warning and return a null request; only a loaded bundle that
        /// contains the asset starts an asynchronous load for type T.
        /// </summary>
        private static bool TryLoadAssetAsync<T>(string bundleName, string assetName, out AsyncResourceRequest assetRequest) where T : Object
        {
            var assetBundle = DownloadManager.GetAssetBundleByName(bundleName);
            if (assetBundle == null)
            {
                Debug.LogWarning(string.Format(
                    "Asset bundle '{0}' not loaded yet.  Try to load it first using 'FetchAssetBundleByAssetName'.",
                    bundleName));

                assetRequest = null;
                return false;
            }

            if (assetBundle.Contains(assetName))
            {
                assetRequest = assetBundle.LoadAsync(assetName, typeof(T));
                return true;
            }
            else
            {
                Debug.LogWarning(string.Format(
                    "Asset bundle '{0}' does not contain asset named '{1}'.",
                    bundleName, assetName));

                assetRequest = null;
                return false;
            }
        }

        /// <summary>
        /// A custom delegate is used because the built-in Func types cannot declare out parameters.
        /// </summary>
        private delegate bool TryActionFn<T>(string bundleName, string assetName, out T outVal);
    }
}
