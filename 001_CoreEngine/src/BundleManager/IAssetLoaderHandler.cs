/*
 * Contract that AssetLoader queries from highest Priority down. It stops at the first Try method
 * that returns true and uses that method's out value.
 */
using System;
using Object = UnityEngine.Object;

namespace CoreEngine.BundleManager
{
	public interface IAssetLoaderHandler 
	{

		int Priority { get; }
		bool TryLoadAsset<T>(string assetName, out T asset) where T : Object;
        bool TryInstantiateAsset<T>(string assetName, out T asset) where T : Object;
        bool TryLoadAssetAsync<T>(string assetName, out AsyncResourceRequest assetRequest) where T : Object;
    }
}
