/*
 * Shows one ad entry in the mailbox and reports when the user has gone through with it. Init fills
 * the title and picture from a MessageItemData and stores the accept callback. Accepting records
 * the view in the current user's save data, disables GUI input and clicks the ad. The next time
 * the application regains focus, input is re-enabled and the callback gets the parent container.
 */
using System;
using FenteRa.Analytics;
using UnityEngine;
using UnityEngine.UI;
using CoreEngine.Loader;

namespace BelsaZa
{
	public class MailboxAdView : MonoBehaviour
	{

		// Private members
		[SerializeField]
		RawImage	mAdPicture;
		[SerializeField]
		Text 		mTitleLabel;
		[SerializeField]
		MessageViewContainer	mParent;

		Action<MessageViewContainer> 	mOnMessageAccepted = delegate{};

		MessageItemData 				mData;

		bool 							mShowingAd;

		public void Init(MessageItemData data, Action<MessageViewContainer> onMessageAccepted )
		{
			mData = data;
			mOnMessageAccepted = onMessageAccepted;
			mTitleLabel.text = data.Title;
			mAdPicture.texture = data.AdImage;
		}

		public void Reset()
		{
			// Swapping in an empty delegate keeps a later focus return from reaching the previous
			// owner's callback.
			mOnMessageAccepted = delegate { };
		}
				
		public void OnAcceptClicked()
		{
			SetUserAdData();
			LockInputManager.DisableGUIInput (false);
			// Only a focus return after an accept runs OnReturnFromAppStore, so ordinary focus
			// changes leave input and the callback alone.
			mShowingAd = true;
			mData.ClickAd();
		}

		void SetUserAdData()
		{
			var userData = TaldavexSingleton.Context.CurrentUser.Get();


            // Counter and timestamp are updated and then saved together at the end of this method.
            userData.DailyMailboxAdSeen.Value++;
            userData.LastMailboxAdViewedDate.Set(TaldavexSingleton.CurrentTime.Ticks);

			FenteRaAnalytics.LogEvent("AdsMailbox;Clicked");
            userData.GetMetricsData().NumberOfMailboxAdsClicked.Value++;

			TaldavexSaveExtensions.Save(TaldavexSingleton.Context, false);
		}

		void OnApplicationFocus(bool hasFocus)
		{
			if(mShowingAd && hasFocus)
			{
				OnReturnFromAppStore();
			}
		}

		private void OnReturnFromAppStore()
		{
			mShowingAd = false;
			LockInputManager.EnableGUIInput (false);
			// Init may store a null callback, so the check is still needed even though the field
			// starts as an empty delegate.
			if(mOnMessageAccepted != null)
			{
				mOnMessageAccepted (mParent);
			}
		}
	}
}
