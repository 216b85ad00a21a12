/*
 * Displays a tutorial text box with a portrait, text, a continue or skip button, and an optional
 * resource gift. A skip setup relabels the single continue button and routes its press to the skip
 * path. When a gift is set, ContinueButton returns the gift zone's button instead of the dock's
 * button.
 */
namespace BelsaZa
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using TaldavexTypedMetadata;

	[GUIAttribute(typeof(TutorialTextBoxPresenter))]
	public class TutorialTextBoxView : GUIBaseView, ITutorialView, ITutorialTextBoxView
	{
		private const string CashAssetName = "gui_icon_cash";

		[SerializeField] GameObject mContinueDock;
		[SerializeField] GameObject mContinueButton;
		public GameObject mWhitePortrait;
		public GameObject mBlackPortrait;

		public Text mExplanation;
		[SerializeField] Text mButtonLabel;

		[SerializeField] ResourceGiftZone mResourceGift;

		[Serializable]
		public class ResourceGiftZone
		{
			public GameObject Container;

			public Image SocialCoinIcon;

			public Sprite CashIcon;
			public Sprite FoodIcon;

			public Text GainLabel;

			public GameObject mContinueButton;
		}

		private TutorialTextBoxPresenter Presenter { get { return mPresenter as TutorialTextBoxPresenter; } }

		/// <summary>
		/// Set by SetResourceGift for any type other than None; it makes ContinueButton return the
		/// gift zone's button.
		/// </summary>
		private bool mGiveResource = false;
		/// <summary>
		/// Set when active and skip arrive together; from then on, pressing the button calls the
		/// skip path instead of continue.
		/// </summary>
		private bool mContinueMustSkip = false;

		public GameObject ContinueButton 
		{ 
			get 
			{ 
				if(mGiveResource)
					return mResourceGift.mContinueButton;
				
				return mContinueButton; 
			} 
		}

		public void SetPortraitSide(TaskData.Side state)
		{
			mWhitePortrait.SetActive(state == TaskData.Side.White);
			mBlackPortrait.SetActive(state != TaskData.Side.White);
		}

		public void SetExplanation(string text)
		{
			mExplanation.text = text;
		}

		public void SetContinueButtonActive(bool active, bool skip)
		{
			// A skip request counts only when the button is also active; the dock then gets the
			// skip label.
			if (active && skip)
				SetSkipButtonActive ();

			mContinueDock.SetActive(active);
		}

		private void SetSkipButtonActive()
		{
			mContinueMustSkip = true;
			mButtonLabel.text = LocalizationManager.GetLocal ("TUTORIAL_SKIP_BUTTON");
		}

		public void SetResourceGift(ResourceType type, int qty)
		{
			if(type == ResourceType.None)
				mResourceGift.Container.SetActive(false);
			else
			{
				mGiveResource = true;

				// Any type other than Cash or Energy (the food icon) keeps the icon's existing sprite.
				if(type == ResourceType.Cash)
					mResourceGift.SocialCoinIcon.sprite = mResourceGift.CashIcon;
				else if(type == ResourceType.Energy)
                {
                mResourceGift.SocialCoinIcon.sprite = mResourceGift.FoodIcon;
                // The food icon is given a 75 by 75 preferred layout size, which the cash icon
                // does not get.
                mResourceGift.SocialCoinIcon.GetComponent<LayoutElement>().preferredWidth = 75.0f;
                mResourceGift.SocialCoinIcon.GetComponent<LayoutElement>().preferredHeight = 75.0f;
                }

				// The quantity is shown with a leading plus sign; for example, 30 becomes "+30".
				mResourceGift.GainLabel.text = "+" + qty.ToString();
				mResourceGift.Container.SetActive(true);
			}
		}

		public GameObject GetResourceIconGameObject()
		{
			return mResourceGift.SocialCoinIcon.gameObject;
		}

		public Sprite GetResourceIconSprite()
		{
			return mResourceGift.SocialCoinIcon.sprite;
		}

		public void OnContinueButtonPressed()
		{
			// Only one button exists, so the flag set by SetSkipButtonActive decides which
			// presenter handler the press reaches.
			if (mContinueMustSkip)
				Presenter.OnSkipButtonPressed ();
			else
				Presenter.OnContinueButtonPressed ();
		}
	}
}
