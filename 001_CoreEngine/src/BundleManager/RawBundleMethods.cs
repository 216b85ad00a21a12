using UnityEngine;

namespace CoreEngine.BundleManager
{
	/// <summary>
	/// The platform's way to fetch, cache and unload raw asset bundles.
	/// </summary>
	public abstract class RawBundleMethods
	{
		public abstract bool ready { get; }

		public abstract bool IsVersionCached(string url, int version);

		public abstract bool MarkAsUsed(string url, int version);

		public abstract bool CleanCache();

		public abstract void Unload(AssetBundle bundle, bool unloadAllLoadedObjects);

		public abstract RawDownloader LoadFromCacheOrDownload(string url, int version);

		public abstract RawDownloader Download(string url);
	}
}
