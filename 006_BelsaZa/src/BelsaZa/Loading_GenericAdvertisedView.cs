using System;
using UnityEngine;

namespace BelsaZa
{
	/// <summary>
	/// Base for loading screens that show an ad panel while an interstitial ad plays. The panel
	/// opens when the ad shows and closes when its callback fires.
	/// </summary>
	public abstract class Loading_GenericAdvertisedView :
		BaseLoadingView
	{
		/// <summary> The Game Object that holds the Ad Slate </summary>
		[SerializeField]
		private GameObject AdvertiseDock;

		/// <summary>
		/// Holds if this object has been disposed.
		/// </summary>
		private bool mDisposed;

		public override void Awake()
		{
			base.Awake();

			// Subscribes in Awake, so only an ad shown while this screen exists turns on the
			// panel.
			InterstitialAdManager.OnDisplay += OnDisplayAd;
		}

		private void OnDisplayAd()
		{
			// Unsubscribes first, so one screen reacts to only one display.
			InterstitialAdManager.OnDisplay -= OnDisplayAd;

			// The Unity null check catches the case where the object was destroyed before the
			// static event fired.
			if (this != null && AdvertiseDock != null)
			{
				
				AdvertiseDock.SetActive(true);

				//subscribe to the ad callback to turn off the image
				InterstitialAdManager.ADCallback += OnHideAd;
			}
		}

		private void OnHideAd()
		{
			// The callback can run after the view is gone, so the same check applies.
			if (this != null && AdvertiseDock != null)
			{
				AdvertiseDock.SetActive(false);
			}
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		/// <param name="disposing">If set to <c>true</c> disposing.</param>
		protected override void Dispose(bool disposing)
		{
			//if not disposed yet
			if (!mDisposed)
			{
				//unsubscribe from events
				InterstitialAdManager.OnDisplay -= OnDisplayAd;
				//remove callback incase it is still there
				InterstitialAdManager.ADCallback -= OnHideAd;

				//Change status
				mDisposed = true;
			}

			base.Dispose(disposing);
		}
	}
}
