/*
 * Holds bundle download settings: the file suffix, how many downloads may run at once and how many
 * retries to allow. They come either from built-in defaults or from a JSON object, where a missing
 * key keeps its default.
 */
namespace CoreEngine.BundleManager
{
	using System.Collections.Generic;

	internal class BMConfiguration
	{
		internal BMConfiguration()
		{
			this.BundleSuffix = "unity3d";
			this.DownloadThreadCount = 1;
			this.DownloadRetryTime = 2;
		}

		protected BMConfiguration(IDictionary<string, object> descr)
		{
			this.BundleSuffix = descr.Val("bundleSuffix"	, "unity3d");
			// A value that is not stored as a long, such as a fractional number, is caught inside
			// Val and gives the default.
			this.DownloadThreadCount = (int)descr.Val("downloadThreadsCount"	, 1L);
			this.DownloadRetryTime = (int)descr.Val("downloadRetryTime"	, 2L);
		}
	#region Public Interface

		internal string BundleSuffix { get; set; }

		internal int DownloadThreadCount { get; set; }

		internal int DownloadRetryTime { get; set; }

		internal static BMConfiguration LoadFromContent(string content)
		{
			return new BMConfiguration(content.FromJSON<IDictionary<string, object>>());
		}

	#endregion
	}
}
