/*
 * Shows a short animated achievement banner. The model looks up the icon sprite from an
 * achievement family name, and the presenter hands that sprite to the view once the view is
 * connected. The view then plays its banner animation and closes itself when the animation ends or
 * when it is clicked. A click closes the banner first and then asks the model to open the
 * achievement quest as a modal UI, closing any open market popup beforehand.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Taldavex;

namespace BelsaZa
{
	/////////////
	// Model
	/////////////
	public sealed class AchievementBannerModel : IDisposable, IAchievementBannerModel
	{
		#region IAchievementBannerModel
		public Sprite AchievementSprite { get { return mAchievementSprite; } }
		#endregion IAchievementBannerModel

		public AchievementBannerModel(string achivementFamilyName)
		{
			// The sprite is resolved once here, so later changes to the family's icon are not
			// picked up by an existing model.
			mAchievementSprite = GameAchievements.GetAchievementIconByFamilyName(achivementFamilyName);
		}

		public void OnClick()
		{
			// When the quest is unavailable a click does nothing here, though the view has already
			// closed itself.
			if (AchievementQuestModel.IsAchievementQuestAvailable)
			{
				if (GUIManager.IsUITypeActive(typeof(MarketPopUpView)))
				{
					// Cannot have 2 popups so close it
					MarketController.CloseAllMarket();
				}

				// Show achievement quest
				AchievementQuestModel model = new AchievementQuestModel();
				
				//CAKE-69143 - Showing this ui via modal.
				GUIManager.ShowUI<AchievementQuestView>(model, () => { return; }, isModal : true).Done();
			}
		}

		public void Dispose()
		{}

		#region Privates
		Sprite mAchievementSprite;
		#endregion Privates
	}
	
	/////////////////
	// Presenter
	/////////////////

	public class AchievementBannerPresenter : GUIPresenter
	{
		/// <summary>
		/// Both properties cast with 'as', so a view or model of another type yields null and the
		/// calls below would throw.
		/// </summary>
		IAchievementBannerView View { get { return mView as IAchievementBannerView; } }
		IAchievementBannerModel Model { get { return mModel as IAchievementBannerModel; } }

		public void OnClick()
		{
			Model.OnClick();
		}

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			// Init must wait until the view is connected, because it starts the animation and
			// hooks the end event.
			View.Init(Model.AchievementSprite);
		}
	}

	/////////////
	// View
	/////////////
	
	[GUIAttribute(typeof(AchievementBannerPresenter))]
	public class AchievementBannerView : GUIBaseView, IAchievementBannerView
	{
		#region Fields
		[SerializeField]
		GameObject mAnimatedBanner;

		[SerializeField]
		Text mTitle;

		[SerializeField]
		Text mText;

		[SerializeField]
		Image mIcon;
		#endregion Fields

		#region Properties
		AchievementBannerPresenter Presenter { get { return mPresenter as AchievementBannerPresenter; } }
		public override bool IsRoot { get { return true; } }
		#endregion Properties

		#region IAchievementBannerView
		public void Init(Sprite achievementSprite)
		{
			mIcon.sprite = achievementSprite;
			StartCoroutine(AppearAndMove());

			// OnAnimEnd removes this handler before closing, so the component does not keep a
			// reference to a closed view.
			mAnimatedBanner.GetComponent<ActionAnimEnd>().OnAnimEnd += OnAnimEnd;
		}

		private void OnAnimEnd()
		{
			mAnimatedBanner.GetComponent<ActionAnimEnd>().OnAnimEnd -= OnAnimEnd;
			this.Close();
		}
		#endregion IAchievementBannerView

		#region GUI Actions
		public void OnClick()
		{
			// The banner closes before the presenter runs, so it is gone before the quest UI
			// opens.
			Close();
			Presenter.OnClick();
		}
		#endregion GUI Actions

		#region Privates
		System.Collections.IEnumerator AppearAndMove()
		{
			// Only the "AppearAndHide" clip is played; the coroutine then yields once and ends.
			mAnimatedBanner.GetComponent<Animation>().Play("AppearAndHide");
			yield return new WaitForSeconds (0);
		}
		void Close()
		{
			CloseGui();
		}
		#endregion Privates
	}
}
