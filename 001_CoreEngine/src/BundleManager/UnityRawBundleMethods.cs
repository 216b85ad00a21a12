using UnityEngine;

namespace CoreEngine.BundleManager
{
	/// <summary>
	/// Raw bundles through the engine's own WWW downloads.
	/// </summary>
	public class UnityRawBundleMethods
	{
		/// <summary>
		/// A plain bundle request over one WWW.
		/// </summary>
		public class Downloader : RawDownloader
		{
			private readonly WWW mRequest;

			public Downloader(string url)
			{
				mRequest = new WWW(url);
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
	}
}
