/*
 * Shared do-nothing IDownload. It reports state None, zero progress and bytes and a null bundle,
 * and none of its control methods has any effect.
 */
using System;

namespace CoreEngine.BundleManager {

	// It's like NullObjectPattern, but for downloads.
	public class NullDownload : IDisposable, IDownload {
		private static IDownload mInstance = new NullDownload();


		/// <summary>
		/// Handlers are discarded, so completion callbacks attached here never run, and callers
		/// must not wait on this event.
		/// </summary>
		public event Action<IDownload> CompleteCallbackEvent {
			add { }
			remove { }
		}

		public static IDownload Instance { get { return mInstance; } }
		public DownloadState CurrentState { get { return DownloadState.None; } }
		public bool IsStarted { get { return false; } }
		public bool IsFailed { get { return false; } }
		public bool IsCompleted { get { return false; } }
		public bool IsCached { get { return false; } }
		public float Progress { get { return 0; } }
		public long ReceivedBytes { get { return 0; } }
		public long TotalBytes { get { return 0; } }
		public IAssetBundle Bundle { get { return null; } }
		public void StartDownload() { }
		public void StopDownload() { }
		public void Unload() { }
		public void MarkAsUsed() { }
		public void Dispose() { }
	}

}
