using UnityEngine;

namespace CoreEngine.BundleManager
{
	/// <summary>
	/// Raw bundles through the engine's own WWW downloads and Caching.
	/// </summary>
	public class UnityRawBundleMethods : RawBundleMethods
	{
		/// <summary>
		/// A bundle request over one WWW: cached by version, or plain when made from a url alone.
		/// </summary>
		public class Downloader : RawDownloader
		{
			private readonly WWW mRequest;

			public Downloader(string url)
			{
				mRequest = new WWW(url);
			}

			public Downloader(string url, int version)
			{
				mRequest = WWW.LoadFromCacheOrDownload(url, version);
			}

			public override bool keepWaiting
			{
				get { return !isDone; }
			}

			public override AssetBundle assetBundle
			{
				get { return mRequest.assetBundle; }
			}

			public override string error
			{
				get { return mRequest.error; }
			}

			public override float progress
			{
				get { return mRequest.progress; }
			}

			public override bool isDone
			{
				get { return mRequest.isDone; }
			}

			public override void Dispose()
			{
				mRequest.Dispose();
			}
		}

		public override bool ready
		{
			get { return Caching.ready; }
		}

		public override bool IsVersionCached(string url, int version)
		{
			return Caching.IsVersionCached(url, version);
		}

		public override bool MarkAsUsed(string url, int version)
		{
			return Caching.MarkAsUsed(url, version);
		}

		public override bool CleanCache()
		{
			return Caching.CleanCache();
		}

		public override void Unload(AssetBundle bundle, bool unloadAllLoadedObjects)
		{
			bundle.Unload(unloadAllLoadedObjects);
		}

		public override RawDownloader LoadFromCacheOrDownload(string url, int version)
		{
			return new Downloader(url, version);
		}

		public override RawDownloader Download(string url)
		{
			return new Downloader(url);
		}
	}
}
