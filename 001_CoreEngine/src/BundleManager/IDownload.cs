/*
 * Contract for a single bundle download: its state, progress and byte counts, the resulting
 * bundle, a completion event, and start, stop and unload controls. Aliased state names share
 * values, so DownloadState.Done equals DownloadState.Completed, and the two cannot appear as
 * separate switch cases.
 */
using System;

namespace CoreEngine.BundleManager {

	public enum DownloadState {
		None,
		Initialized,
		Started,
		Cached,
		Completed,
		Stopped,
		Failed,
		// The names the game's part reads: the same states, then finer steps this manager does not report.
		NotDownloaded = None, Queued = Initialized, Downloading = Started, ALREADY_PROCESSING = Started, InCache = Cached, Downloaded = Completed, SUCCEEDED = Completed, READY = Completed, Done = Completed, Error = Failed,
		Requesting, NotReady, Connecting, Caching, Caching2, LoadAssets,
	}

	public interface IDownload : IDisposable {
		DownloadState CurrentState { get; }
		bool IsStarted { get; }
		bool IsFailed { get; }
		bool IsCompleted { get; }
		bool IsCached { get; }
		float Progress { get; }
		long ReceivedBytes { get; }
		long TotalBytes { get; }
		IAssetBundle Bundle { get; }

		event Action<IDownload> CompleteCallbackEvent;

		void StartDownload();
		void StopDownload();
		void Unload();
		void MarkAsUsed();
	}

}
