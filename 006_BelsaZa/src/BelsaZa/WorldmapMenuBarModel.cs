/*
 * Drives the world map's menu bar: WorldmapMenuBarPresenter forwards each button of its view to
 * WorldmapMenuBarModel, which opens the matching popup through GUIManager.ShowUI. Most popups
 * freeze the map's background while they are up and unfreeze it from their close callback, both
 * through the WorldMapController given to the constructor. Several handlers share one busy flag:
 * it is handed to PromiseUtils.Lock before a popup is shown and to PromiseUtils.Unlock after, and
 * those handlers return at once while it is set. The model also decides when the friends-gift
 * popup is due, counts the mailbox badge, and relays the close of the daily challenge and
 * achievement popups to registered listeners.
 */
using System;
using Taldavex.Promise;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using CoreEngine.Advertisement;
using CoreEngine.Social;
using CoreEngine.Social.Provider.GooglePlayGames;
using Facebook.Unity;

namespace BelsaZa
{
	public sealed class WorldmapMenuBarModel : IDisposable, IGUIModel, IWorldmapMenuBarModel
	{
		/// <summary>
		/// The handlers use this without a null check, so only the constructor that takes a
		/// controller gives a model whose buttons work.
		/// </summary>
		private WorldMapController mController;

		public WorldmapMenuBarModel()
		{
		}

		public WorldmapMenuBarModel(WorldMapController controller)
		{
			mController = controller;
		}

		/// <summary>
		/// Read from FriendReferralConfig on every access.
		/// </summary>
		public bool IsFriendReferralOn
		{
			get
			{
				return SwrveConfig.Get<FriendReferralConfig>().IsOn;
			}
		}

		/// <summary>
		/// Dropping both close delegates also releases every listener added through the Register
		/// methods.
		/// </summary>
		public void Dispose()
		{
			mController = null;
			OnDailyChallengeClose = null;
			OnAchievementClose = null;
		}

		/// <summary>
		/// The busy flag checked at the top of most button handlers and passed by ref to
		/// PromiseUtils.Lock and PromiseUtils.Unlock around the popup.
		/// </summary>
		bool mWorldMapMenuBarLock = false;

		/// <summary>
		/// The daily reward popup, shown while the map stands still.
		/// </summary>
		public void OpenDailyGift()
		{
			// Locked before the popup is requested; DailyGiftEnd, its close callback, unlocks it.
			mController.LockBackgroundMovement();
			GUIManager.ShowUI<DailyRewardPopupView>(new DailyRewardPopupModel(mController), DailyGiftEnd, true).Done();
		}

		public void DailyGiftEnd()
		{
			mController.UnlockBackgroundMovement();
		}

		public void OnOptionsClicked()
		{
			if (mWorldMapMenuBarLock)
			{
				return;
			}
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ButtonClickSound");
			OptionsModel model = new OptionsModel();
			// The background is locked only once the promise yields the view, the close callback
			// unlocks it, and the busy flag is released last.
			PromiseUtils.Lock(ref mWorldMapMenuBarLock)
				.ThenAsync(
					() => GUIManager.ShowUI<OptionsView>(model,
					() => mController.UnlockBackgroundMovement(),
					true,
					null,
					true,
					false,
					true))
				.Then((OptionsView view) =>
					{
						mController.LockBackgroundMovement();
					})
				.ThenAsync(() => PromiseUtils.Unlock(ref mWorldMapMenuBarLock))
				.Done();
		}

        /// <summary>
        /// PopupFrequency is in hours and the test is strict: with 24, a popup shown 30 hours ago
        /// passes and one shown exactly 24 hours ago does not. Passing also needs a Facebook login
        /// and at least one gift available to send.
        /// </summary>
        public bool CanShowFGPopup()
        {
            int frequency = SwrveConfig.Get<FriendsGiftConfig>().PopupFrequency;
            DateTime lastPopup = new DateTime(TaldavexSingleton.Context.CurrentUser.Get().LastFriendsGiftPopup.Get());
            double hoursSinceLastPopup = (TaldavexSingleton.CurrentTime - lastPopup).TotalHours;
            if ((hoursSinceLastPopup > frequency) && SocialController.IsLoggedIn(SocialNetwork.Facebook))
            {
				FriendInviteModel model = new FriendInviteModel(FriendInviteType.SendGift);
				return model.GiftCountAvailable > 0;
			}
			return false;
		}

		/// <summary>
		/// Records the show time in ticks, the form CanShowFGPopup reads back, and saves it.
		/// </summary>
		public void ShowFGPopup()
		{
			FriendInviteModel model =  new FriendInviteModel(FriendInviteType.SendGift);

			GUIManager.ShowUI<FriendInviteView>(model,
                () => {},
				true,
				null,
				true,
				false,
				true)
			.Done();

			//update fg popup date.
			TaldavexSingleton.Context.CurrentUser.Get().LastFriendsGiftPopup.Value = TaldavexSingleton.CurrentTime.Ticks;
			TaldavexSingleton.Context.Save(false);
		}

		public void OnFriendGiftClicked()
		{
			// Logged in, the invite opens only when a gift can be sent; otherwise the click does
			// nothing.
			if(SocialController.IsLoggedIn(SocialNetwork.Facebook))
			{
				FriendInviteModel model =  new FriendInviteModel(FriendInviteType.SendGift);
				if(model.GiftCountAvailable > 0)
				{
					GUIManager.ShowUI<FriendInviteView>(model,
						() => mController.UnlockBackgroundMovement(),
						true,
						null,
						true,
						false,
						true)
						.Then((FriendInviteView view) =>
					{
						mController.LockBackgroundMovement();
					})
						.Done();
				}
			}
			else if (!mIsFacebookPopupOpened)
			{
				// Keeps a second click from loading another invite popup while one is open;
				// OnFacebookPopupClosed clears it.
				mIsFacebookPopupOpened = true;
				
				mController.LockBackgroundMovement();
				
				DexterUtils.GUILoaderUtils.LoadInviteFriend(OnFacebookPopupClosed, OnFacebookConnexion);
			}
		}

		bool mIsFacebookPopupOpened = false;

		private void OnFacebookPopupClosed()
		{
			mIsFacebookPopupOpened = false;
			mController.UnlockBackgroundMovement();
		}

		private void OnFacebookConnexion(SocialResult result)
		{
			// A connection result also ends the popup, so the flag clears and the map unlocks on
			// either path.
			OnFacebookPopupClosed();

			if(FB.IsLoggedIn)
			{
				// Subscribed only when the Facebook login succeeded.
				TaldavexSingleton.Context.OnUserResetCanceled += ReloadScene;
			}
		}

		private void ReloadScene()
		{
			// Removes itself, so each subscription runs at most once.
			TaldavexSingleton.Context.OnUserResetCanceled -= ReloadScene;
		}

		public void OnSpecialOfferClicked()
		{
			if (mWorldMapMenuBarLock)
			{
				return;
			}
			// A live deal or an active starter pack takes precedence over the markets.
			if (StateMachine.DynamicConversionSystem.HasDealAvailable || SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive())
				mController.ShowLimitedTimeOfferPopupWorldMap ();
			else
			{
				string targetMarketInPromotion = SwrveConfig.Get<ToggleConfig>().TargetMarketInPromotion;

				// Compared ignoring case, so "cash" opens the cash market; any other value opens
				// the energy market.
				if(targetMarketInPromotion.Equals(ResourceType.Cash.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					mController.OpenMarketOnResource(ResourceType.Cash, null);
				}
				else
				{
					mController.OpenMarketOnResource(ResourceType.Energy, null);
				}
			}
		}


		public void OnClarificationBrandClicked()
		{
			if (mWorldMapMenuBarLock)
			{
				return;
			}
			ClarificationBrandModel model = new ClarificationBrandModel();

			// Unlike the options popup, the map is locked before the popup is requested.
			mController.LockBackgroundMovement();

			PromiseUtils.Lock(ref mWorldMapMenuBarLock)
				.ThenAsync(
					() => GUIManager.ShowUI<ClarificationBrandView>(model,
						() => {
							mController.UnlockBackgroundMovement();
						},
						true,
						null,
						true,
						false,
						true))
				.ThenAsync(() => PromiseUtils.Unlock(ref mWorldMapMenuBarLock))
				.Done();
		}
		
		public void OnVideoAdsClicked()
		{
			if (mWorldMapMenuBarLock)
			{
				return;
			}
			AdDescription ad = new AdDescription(ContextualAds.Worldmap, mController.VideoAdsCallback);

			// When no ad is available the click does nothing; the controller's VideoAdsCallback
			// receives the result of a shown ad.
			if (UnityAdsHelper.CanShowAd(ad.Context) == AdDisponibility.Available)
			{
				UnityAdsHelper.ShowVideoAd(ad);
			}
		}

		public void OnMailingClicked()
		{
			if (mWorldMapMenuBarLock)
			{
				return;
			}
			MessagesPopupModel model = new MessagesPopupModel();
			
			PromiseUtils.Lock(ref mWorldMapMenuBarLock)
				.ThenAsync(
					() => GUIManager.ShowUI<MessagesPopupView>(model,
						() => mController.UnlockBackgroundMovement(),
						true,
						null,
						true,
						false,
						true))
				.Then((MessagesPopupView view) =>
					{
						mController.LockBackgroundMovement();
					})
				.ThenAsync(() => PromiseUtils.Unlock(ref mWorldMapMenuBarLock))
					.Done();
		}

		/// <summary>
		/// Starts as an empty delegate so DailyChallengeClose can invoke it with no listener
		/// registered.
		/// </summary>
		private System.Action OnDailyChallengeClose = () => { };

		public void OnDailyQuestClicked()
		{
			if (mWorldMapMenuBarLock)
			{
				return;
			}
			QuestProgressModel model = new QuestProgressModel();

			PromiseUtils.Lock(ref mWorldMapMenuBarLock)
				.ThenAsync(
					() => GUIManager.ShowUI<QuestProgressView>(model,
						DailyChallengeClose,
						true,
						null,
						true,
						false,
						true))
				.Then((QuestProgressView view) =>
					{
						mController.LockBackgroundMovement();
					})
				.ThenAsync(() => PromiseUtils.Unlock(ref mWorldMapMenuBarLock))
				.Done();
		}

		public void ShowFriendReferralPopup(Action onClose)
		{
			if (mWorldMapMenuBarLock)
			{
				return;
			}
			// Built from the referred friends kept in the save and those Facebook reports.
			FriendReferralModel model =  new FriendReferralModel(TaldavexSingleton.Context.CurrentUser.Get().ReferredFriends,
				SocialController.GetReferredFriends(SocialNetwork.Facebook));
			PromiseUtils.Lock(ref mWorldMapMenuBarLock)
				.ThenAsync(
					() => GUIManager.ShowUI<FriendReferralView>(model,
						() =>
						{
							mController.UnlockBackgroundMovement();
							// Runs after the map is unlocked; callers must pass a non-null action.
							onClose();
						},
						true,
						null,
						true,
						false,
						true))
				.Then((FriendReferralView view) =>
					{
						mController.LockBackgroundMovement();
					})
				.ThenAsync(() => PromiseUtils.Unlock(ref mWorldMapMenuBarLock))
					.Done();

		}

		/// <summary>
		/// The quest popup's close callback: it unlocks the map, then runs the listeners registered
		/// through RegisterOnDailyChallengeClose.
		/// </summary>
		private void DailyChallengeClose()
		{
			mController.UnlockBackgroundMovement();
			OnDailyChallengeClose();
		}

		public void RegisterOnDailyChallengeClose(Action onClose)
		{
			OnDailyChallengeClose += onClose;
		}

		public void UnregisterOnDailyChallengeClose(Action onClose)
		{
			OnDailyChallengeClose -= onClose;
		}

		private System.Action OnAchievementClose = () => { };

		public void RegisterOnAchievementClose(Action onClose)
		{
			OnAchievementClose += onClose;
		}

		public void UnregisterOnAchievementClose(Action onClose)
		{
			OnAchievementClose -= onClose;
		}

		public void OnMarketClicked()
		{
			mController.OpenMarketOnResource(ResourceType.Energy, null);
		}

		public void Init()
		{
		}

		public void OnAchievementsClicked()
		{
			// This handler does not check or take the busy flag.
			if (!AchievementQuestModel.IsAchievementQuestAvailable)
			{
				return;
			}
			// Adds the unlock to the same delegate the listeners are on, so one close both unlocks
			// the map and notifies them.
			OnAchievementClose += mController.UnlockBackgroundMovement;

			AchievementQuestModel model = new AchievementQuestModel();

			// ShowUI receives the delegate as it stands at this call; listeners registered while
			// the popup is open are not in it.
			GUIManager.ShowUI<AchievementQuestView>(model, OnAchievementClose,
									true,
									null,
									true,
									false,
									true)
							  .Then(() =>
									{
										mController.LockBackgroundMovement();
									}

									)
							  .Done();
		}

		private void OnGooglePlayConnected(SocialResult result)
		{
			if (SocialController.IsLoggedIn(SocialNetwork.GooglePlayGames))
			{
				SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
			}
		}

		/// <summary>
		/// The mailbox button appears once the cash resource step of the first-time tutorial is
		/// learned.
		/// </summary>
		public bool MessageButtonAvailable()
		{
			return FTUEUtils.FTUEData.ResourceCashLearned.Get();
		}

		/// <summary>
		/// The badge counts each notification accepted by MessageItemData.NotifIsCorrect across all
		/// groups, plus one for an in-play ad and one for a friend-referral level reward: three
		/// valid notifications in two groups, an ad and no reward give 4.
		/// </summary>
		public int GetMessagesAmount()
		{
			int amount = 0;
			System.Collections.Generic.Dictionary<System.Collections.Generic.KeyValuePair<string, string>, 
				System.Collections.Generic.List<Taldavex.Requests.User.Notifications.NotificationResponse>> notifications = TaldavexSingleton.Context.Notifications;
			// Without notifications the count is 0 even when an ad or a referral reward is ready.
			if(notifications == null)
				return 0;

			foreach(var pair in notifications)
			{
				foreach(Taldavex.Requests.User.Notifications.NotificationResponse notif in pair.Value)
				{
					if(MessageItemData.NotifIsCorrect(notif))
					{
						amount++;
					}
				}
			}

			if (InPlayAdManager.CanShowAd())
			{
				amount++;
			}

			if (TaldavexSingleton.Context.CurrentUser.Get().GetFriendReferralData().CanReceiveLevelReward())
			{
				amount++;
			}
			
			return amount;
		}

		private void UpdateSendGiftToFriendAchievements()
		{
			AchievementManager.ReportCountAchievementById("sendgifttoxfriendseasy", 1);
			AchievementManager.ReportCountAchievementById("sendgifttoxfriends_step2", 1);
			AchievementManager.ReportCountAchievementById("sendgifttoxfriendsmedium", 1);
		}
    }

	/// <summary>
	/// Casts the view and model it was given; each button method forwards to the model.
	/// </summary>
	public class WorldmapMenuBarPresenter : GUIPresenter
	{
		public WorldmapMenuBarPresenter()
		{
		}

		private IWorldmapMenuBarView View
		{
			get
			{
				return mView as IWorldmapMenuBarView;
			}
		}

		private IWorldmapMenuBarModel Model
		{
			get
			{
				return mModel as IWorldmapMenuBarModel;
			}
		}

		public bool IsFriendReferralOn
		{
			get
			{
				return Model.IsFriendReferralOn;
			}
		}

		public override void OnViewConnected()
		{
			base.OnViewConnected();

			// GUIManager sets the model before it connects the view, so Model is available here.
			Model.Init();
		}
		
		public void OnOptionsClicked()
		{
			Model.OnOptionsClicked();
		}
		
		public void OnFriendGiftClicked()
		{
			Model.OnFriendGiftClicked();
		}

		public void OnSpecialOfferClicked()
		{
			Model.OnSpecialOfferClicked();
		}

		public void OnMailingClicked()
		{
			Model.OnMailingClicked();

			// Refreshes the badge right after the model is asked to open the mailbox.
			View.UpdateMessages();
		}

		public void OnAchievementsClicked()
		{
			Model.OnAchievementsClicked();
		}
		
		public void OnMarketClicked()
		{
			Model.OnMarketClicked();
		}
		
		public void OnDailyQuestClicked()
		{
			Model.OnDailyQuestClicked();
		}

		public void OnReferralPressed(Action onClose)
		{
			Model.ShowFriendReferralPopup(onClose);
		}
		
		public void OnClarificationBrandClicked()
		{
			Model.OnClarificationBrandClicked();
		}

		public void OnVideoAdsClicked()
		{
			Model.OnMarketClicked();
		}

		/// <summary>
		/// Only works with a view derived from GUIBaseView.
		/// </summary>
		public void Close()
		{
			(View as GUIBaseView).CloseGui();
		}

		public bool MessageButtonAvailable()
		{
			return Model.MessageButtonAvailable();
		}
		
		public int GetMessagesAmount()
		{
			return Model.GetMessagesAmount();
		}

		public void RegisterOnDailyChallengeClose(Action onClose)
		{
			Model.RegisterOnDailyChallengeClose(onClose);
		}

		public void UnregisterOnDailyChallengeClose(Action onClose)
		{
			Model.UnregisterOnDailyChallengeClose(onClose);
		}

		public void RegisterOnAchievementClose(Action onClose)
		{
			Model.RegisterOnAchievementClose(onClose);
		}

		public void UnregisterOnAchievementClose(Action onClose)
		{
			Model.UnregisterOnAchievementClose(onClose);
		}


	}
}
