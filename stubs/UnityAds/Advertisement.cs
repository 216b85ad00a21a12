// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready; a show answers Failed.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId = null)
		{
			return false;
		}

		/// <summary>
		/// There is no ad: the result callback gets Failed before the call returns.
		/// </summary>
		public static void Show(string placementId = null, ShowOptions showOptions = null)
		{
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(ShowResult.Failed);
			}
		}
	}
}
