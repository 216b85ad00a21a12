/*
 * Shows a popup for a missing resource. The presenter passes in the resource type, and the view
 * sets the localized title and description and shows either the stars section or the VIP section.
 * Its button handlers forward to the presenter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
	using UnityEngine;

	[GUIAttribute(typeof(LackResourcePresenter))]
	public class LackResourceView : GUIBaseView, ILackResourceView
	{
		/// <summary>
		/// Localization keys that are resolved through LocalizationManager.GetLocal when the popup
		/// is set up.
		/// </summary>
		private const string LackingStarsTitleTag = "GUI_POPUP_LACKINGRESOURCE_STAR_TITLE";
		private const string LackingStarsDescriptionTag = "GUI_POPUP_LACKINGRESOURCE_STAR_DESCRIPTION";
		private const string LackingVipTitleTag = "GUI_POPUP_LACKINGRESOURCE_VIP_TITLE";
		private const string LackingVipDescriptionTag = "GUI_POPUP_LACKINGRESOURCE_VIP_DESCRIPTION";

		[SerializeField] private Text mTitleLabel;
		[SerializeField] private Text mDescriptionLabel;
		/// <summary>
		/// Each section pairs a wrapper with a button, and the two sections are never both active.
		/// </summary>
		[SerializeField] private LackResourceSection mStarsSection;
		[SerializeField] private LackResourceSection mVipSection;

		private ResourceType mResourceType = ResourceType.Star;
		
		private LackResourcePresenter Presenter { get { return mPresenter as LackResourcePresenter; } }

		/// <summary>
		/// The locales are set first, then one section is switched on. Any type other than Star
		/// shows the VIP section.
		/// </summary>
		public void Initialize(ResourceType resourceType)
		{
			mResourceType = resourceType;
			SetupPopupLocales();

			if (mResourceType == ResourceType.Star)
			{
				mStarsSection.Active = true;
				mVipSection.Active = false;
			}
			else
			{
				mStarsSection.Active = false;
				mVipSection.Active = true;
			}
		}

		private void SetupPopupLocales()
		{
			// Only Star and SocialCoins set text, and SocialCoins uses the VIP keys. Any other
			// type shows the VIP section but leaves the labels as they were.
			if (mResourceType == ResourceType.Star)
			{
				mTitleLabel.text = LocalizationManager.GetLocal(LackingStarsTitleTag);
				mDescriptionLabel.text = LocalizationManager.GetLocal(LackingStarsDescriptionTag);
			}
			else if (mResourceType == ResourceType.SocialCoins)
			{
				mTitleLabel.text =  LocalizationManager.GetLocal(LackingVipTitleTag);
				mDescriptionLabel.text = LocalizationManager.GetLocal(LackingVipDescriptionTag);
			}
		}
		
		public void OnCloseClicked()
		{
			Presenter.Close();
		}

		/// <summary>
		/// Runs the model's VIP action and then closes the popup through the presenter.
		/// </summary>
		public void OnInviteClicked()
		{
			Presenter.DoNeedVipAction();
		}

		/// <summary>
		/// Serializable so the inspector can assign both GameObjects of a section.
		/// </summary>
		[Serializable]
		private class LackResourceSection
		{
			public GameObject mWrapper;
			public GameObject mButton;

			/// <summary>
			/// Write-only. Setting it switches the wrapper and the button on or off together.
			/// </summary>
			public bool Active
			{
				set
				{
					mWrapper.SetActive(value);
					mButton.SetActive(value);
				}
			}
		}
	}
}
