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
	}

	/// <summary>
	/// IsStarted, IsFailed, IsCompleted and IsCached sit alongside CurrentState for callers.
	/// </summary>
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
