namespace CoreEngine.BundleManager
{
	/// <summary>
	/// Watches the bundles of the download manager: register one in DownloadManager.BundleMonitors
	/// and override the events of interest; each does nothing here.
	/// </summary>
	public abstract class BundleMonitor
	{
		public virtual void OnNewBundle(IDownload bundle, string name, string source, BundleVersion version)
		{
		}

		public virtual void OnBundleLoaded(IDownload bundle)
		{
		}

		public virtual void OnBundleUnloaded(IDownload bundle)
		{
		}

		public virtual void OnBundleStateChanged(IDownload bundle, DownloadState state)
		{
		}

		public virtual void OnBundleCached(IDownload bundle)
		{
		}

		public virtual void OnBundleUncached(IDownload bundle)
		{
		}

		public virtual void OnBundleDownloadError(IDownload bundle, DownloadError errorType, RawDownloader request)
		{
		}
	}
}
