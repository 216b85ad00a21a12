/*
 * Routes asset loads, instantiations and async loads through the singleton's list of registered
 * handlers. Each public call wraps the matching handler method in a delegate for DoAction, which
 * asks the handlers from highest Priority down and returns the first result that a handler reports
 * success for. When no handler succeeds, the result is null.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace CoreEngine.BundleManager {
	public class AssetLoader : PersistentRAIISingleton<AssetLoader> {
		private readonly List<IAssetLoaderHandler> mAssetLoaderHandlers = new List<IAssetLoaderHandler>();


		public static void RegisterAssetLoaderHandler(IAssetLoaderHandler handler) {
			Instance.mAssetLoaderHandlers.Add(handler);
			// Sorting after every add keeps the highest Priority first, so priorities 5, 10, 0 end
			// up as 10, 5, 0. List.Sort is not stable, so handlers with equal Priority have no set
			// order.
			Instance.mAssetLoaderHandlers.Sort((a, b) => b.Priority.CompareTo(a.Priority));
		}

		public static void UnregisterAssetLoaderHandler(IAssetLoaderHandler handler) {
			// During shutdown may already be disposed.
			if(HasInstance) {
				Instance.mAssetLoaderHandlers.Remove(handler);
			}
		}

		public static T LoadAsset<T>(string assetName) where T : Object {
			return DoAction<T, T>(
				(IAssetLoaderHandler handler, out T asset) => handler.TryLoadAsset(assetName, out asset));
		}

		public static T Instantiate<T>(string assetName) where T : Object {
			return DoAction<T, T>(
				(IAssetLoaderHandler handler, out T asset) => handler.TryInstantiateAsset(assetName, out asset));
		}

		public static AsyncResourceRequest LoadAssetAsync<T>(string assetName) where T : Object {
			return DoAction<T, AsyncResourceRequest>(
				(IAssetLoaderHandler handler, out AsyncResourceRequest assetRequest) => handler.TryLoadAssetAsync<T>(assetName, out assetRequest));
		}

		private static TOut DoAction<TIn, TOut>(DoActionFn<TOut> fn) where TIn : Object {
			foreach(IAssetLoaderHandler handler in Instance.mAssetLoaderHandlers) {
				TOut output;
				if(fn(handler, out output))
					return output;
			}

			// This is null both for assets and for AsyncResourceRequest.
			return default(TOut);
		}

		#region Nested Types

		private delegate bool DoActionFn<T>(IAssetLoaderHandler handler, out T outVal);

		#endregion
	}

}
