/*
 * Asset-loader handler that never supplies an asset: every lookup returns false with a default or
 * null output.
 */
using System;
using UnityEngine;

namespace CoreEngine.BundleManager
{
    public class EditorAssetLoader : MonoBehaviour, IAssetLoaderHandler
    {
        [SerializeField]
        private ServerConfig mServerConfig;

        [SerializeField]
        private bool mUseAllBundles;

        [SerializeField]
        [ToolTip("Higher values are handled first")]
        private int mPriority = 100;

        /// <summary>
        /// Reports int.MinValue, the lowest possible priority, whatever mPriority is set to.
        /// </summary>
        public int Priority { get { return int.MinValue; } }

        public bool TryLoadAsset<T>(string assetName, out T asset) where T : UnityEngine.Object
        {
            asset = default(T);
            return false;
        }

        public bool TryInstantiateAsset<T>(string assetName, out T asset) where T : UnityEngine.Object
        {
            asset = default(T);
            return false;
        }

        public bool TryLoadAssetAsync<T>(string assetName, out AsyncResourceRequest assetRequest) where T : UnityEngine.Object
        {
            assetRequest = null;
            return false;
        }
    }
}
