using System;
using UnityEngine;

namespace CoreEngine.BundleManager
{
	/// <summary>
	/// One bundle request of a platform's RawBundleMethods; a coroutine can yield on it until it is done.
	/// </summary>
	public abstract class RawDownloader : CustomYieldInstruction, IDisposable
	{
		public abstract AssetBundle assetBundle { get; }

		public abstract string error { get; }

		public abstract float progress { get; }

		public abstract bool isDone { get; }

		public abstract void Dispose();
	}
}
