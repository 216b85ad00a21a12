// Stand-in for the Chartboost SDK's in-play ad (ChartboostSDK.CBInPlay): no ad is ever cached, so none has content to show.
using UnityEngine;

namespace ChartboostSDK
{
	/// <summary>
	/// An in-play ad: an app icon and name to show in the game's own UI.
	/// </summary>
	public class CBInPlay
	{
		public Texture2D appIcon;
		public string appName;

		/// <summary>
		/// Reports the impression; there is no ad network to report to.
		/// </summary>
		public void show()
		{
		}

		/// <summary>
		/// Reports the click; there is no ad network, so no store page opens.
		/// </summary>
		public void click()
		{
		}
	}
}
