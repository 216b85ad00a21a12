/*
 * Drives the market popup, which shows a row of resource tabs above a horizontally scrolling set
 * of item cards and three energy-pack inventory slots. Switching tab sets mNextType and the busy
 * flag, then starts a leave chain in which each card that begins its exit triggers the next active
 * card. When the last card finishes, SetupMarketItem reloads the cards for mNextType and a
 * matching enter chain runs; the end of that chain clears the busy flag. mReverseAnim picks the
 * chain direction and the clip names, and it is reset after each enter chain. Swipes and repeated
 * edge drags step between tabs and wrap at both ends.
 */
using FenteRa.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
	[MockModel(typeof(MockMarketPopupModel))]
	[GUI(typeof(MarketPopUpPresenter))]
	public class MarketPopUpView : GUIBaseView, IMarketPopUpView
	{
		private const string CashMarketLocalId = "MARKET_CASH_TITLE";
		private const string MarketItemCardInAnimationName = "MarketItemCardIn";
		private const string MarketItemCardOutAnimationName = "MarketItemCardOut";
		/// <summary>
		/// Suffix added to the in and out clip names when the cards animate in reverse order; see
		/// GetAnimName.
		/// </summary>
		private const string MarketItemCardReverseAnimationName = "Reverse";
		/// <summary>
		/// Layers for ResourcesView: OpenLayer is set in Show, and CloseLayer is set once closing
		/// completes.
		/// </summary>
		private const string CloseLayer = "OverEverythings";
		private const string OpenLayer = "GUI";

		[SerializeField] private RectTransform mContent;
		[SerializeField] private HelperScrollRect mScrollRect;
		[SerializeField] private VideoAdButtonController mVideoAdsButton;
		[SerializeField] private GameObject mVideoAdsContainer;

		private ResourceType mMarketType;

		[SerializeField] private MarketInventoryItemController mInventoryItemViewLeft;
		[SerializeField] private MarketInventoryItemController mInventoryItemViewMiddle;
		[SerializeField] private MarketInventoryItemController mInventoryItemViewRight;
		/// <summary>
		/// Three images handed to every item card in InitCards, so the array needs at least three
		/// entries.
		/// </summary>
		[SerializeField] private Image[] mInventorySpritesPosition;

		[SerializeField] private List<MarketItemCardView> mMarketItemViews;

		/// <summary>
		/// Completed in InitView so that tab i matches mPossibleTypes[i]. Each tab reports its
		/// index back through OnTabClick, so the two lists must keep the same order.
		/// </summary>
		[SerializeField] private List<MarketTabController> mTabControllers;
		[SerializeField] private MarketTabController mConversionTabController;
		[SerializeField] private MarketTabController mShopTabController;
		[SerializeField] private HorizontalLayoutGroup mTabLayoutController;
		[SerializeField] private ConversionCardView mThirdTabPopup;
		[SerializeField]
		private AnimatedCardView mShopTabPopup;

		/// <summary>
		/// Buttons made non-interactive and tab objects hidden while the popup is shown from the
		/// hidden object scene.
		/// </summary>
		[SerializeField] private Button[] mHoLaunchDisable;
		[SerializeField] private GameObject[] mHoLaunchDisableTabs;
		/// <summary>
		/// Resource type for each tab index, built in InitView in this order: Cash, Energy, Star
		/// (only when the conversion card is enabled), then None for the shop tab.
		/// </summary>
		private List<ResourceType> mPossibleTypes = new List<ResourceType>();
		/// <summary>
		/// Type the cards show or are about to load. SwapTab compares against it, so a click on the
		/// tab already chosen does nothing.
		/// </summary>
		private ResourceType mNextType = ResourceType.None;

		/// <summary>
		/// Counts consecutive drag ends at the right or left edge of the scroll. Two in a row
		/// trigger a swap in OnDragEnd.
		/// </summary>
		private int mValidRightScrollToSwap;
		private int mValidLeftScrollToSwap;

		/// <summary>
		/// When true, card chains run from the last card down and use the Reverse clips. OnSwapLeft
		/// sets it, and it is cleared when an enter chain finishes.
		/// </summary>
		private bool mReverseAnim = false;

		/// <summary>
		/// Set on each Show; while true, swipe swaps return early.
		/// </summary>
		private bool mIsHoLaunch = false;

		private MarketPopUpPresenter Presenter
		{
			get { return mPresenter as MarketPopUpPresenter; }
		}

		public void OnEnable()
		{
			CanvasRefresh.ForceRefresh(this.GetComponent<Canvas>());
		}

		/* IMarketPopUpView implementation */
		public void LoadAllGUIsPromise(ResourceType marketType)
		{
			// mNextType is set before the cards load, so a later SwapTab to the same type starts
			// no animation.
			SetupInventory();
			mNextType = marketType;
			SetupMarketItem(marketType);
		}

		public void InitView()
		{
			mScrollRect.EndDrag += OnDragEnd;
			mPossibleTypes.Add(ResourceType.Cash);
			mPossibleTypes.Add(ResourceType.Energy);
			// The Star tab needs both the remote toggle and the learned social coin step. Without
			// it, the layout drops its left padding and widens its spacing to fit one fewer tab.
			bool isConversionCardEnabled = SwrveConfig.Get<ToggleConfig>().IsConversionCardEnable && FTUEUtils.FTUEData.ResourceSocialCoinLearned.Get();
			mConversionTabController.gameObject.SetActive(isConversionCardEnabled);
			if (isConversionCardEnabled)
			{
				mPossibleTypes.Add(ResourceType.Star);
				mTabControllers.Add(mConversionTabController);
			}
			else
			{
				mTabLayoutController.padding.left = 0;
				mTabLayoutController.spacing = 123f;
			}

			// The shop tab always comes last, after the optional conversion tab, which keeps both
			// lists aligned.
			mPossibleTypes.Add(ResourceType.None);
			mTabControllers.Add(mShopTabController);

			InitCards();

			for (int i = 0; i < mTabControllers.Count; i++)
			{
				mTabControllers [i].Init(this, i);
			}

			// The video ad button is wired up only when an ad is possible in the world map
			// context; otherwise its container is hidden.
			if (UnityAdsHelper.CanShowAd(ContextualAds.Worldmap) != CanShowAdResult.NoAd)
			{
				mVideoAdsButton.LaunchAnimation = Presenter.LaunchVideoAdAnimation;
				mVideoAdsButton.SetupMarketType(Presenter.MarketType);
				mVideoAdsButton.Update();
			}
			else
			{
				mVideoAdsContainer.SetActive(false);
			}
		}

		private void InitCards()
		{
			for (int i = 0; i < mMarketItemViews.Count; i++)
			{
				// Each card learns its index and hands it back to the four callbacks below, which
				// step through mMarketItemViews from that index.
				mMarketItemViews [i].CardNumber = i;
				mMarketItemViews [i].RegisterOnLeaveAnimationStarted(AnimateNextCardLeave);
				mMarketItemViews [i].RegisterOnLeaveAnimationEnded(CompleteLeaveAnimation);
				mMarketItemViews [i].RegisterOnEnterAnimationStarted(AnimateNextCardEnter);
				mMarketItemViews [i].RegisterOnEnterAnimationEnded(CompleteEnterAnimation);
				mMarketItemViews [i].SetupInventoryItem(mInventorySpritesPosition[0], mInventorySpritesPosition[1], mInventorySpritesPosition[2]);
			}

			// Star Card Popup
			mThirdTabPopup.CardNumber = 0;
			// Because CardNumber is 0, the callbacks of this popup and the shop popup continue
			// checking the item cards from index 0 onward.
			mThirdTabPopup.RegisterOnLeaveAnimationStarted(AnimateNextCardLeave);
			mThirdTabPopup.RegisterOnLeaveAnimationEnded(CompleteLeaveAnimation);
			mThirdTabPopup.RegisterOnEnterAnimationStarted(AnimateNextCardEnter);
			mThirdTabPopup.RegisterOnEnterAnimationEnded(CompleteEnterAnimation);

			// Shop Card Popup
			mShopTabPopup.CardNumber = 0;
			mShopTabPopup.RegisterOnLeaveAnimationStarted(AnimateNextCardLeave);
			mShopTabPopup.RegisterOnLeaveAnimationEnded(CompleteLeaveAnimation);
			mShopTabPopup.RegisterOnEnterAnimationStarted(AnimateNextCardEnter);
			mShopTabPopup.RegisterOnEnterAnimationEnded(CompleteEnterAnimation);
		}

		/// <summary>
		/// Takes one step in the animation direction and skips inactive cards. For example, going
		/// forward from -1 with cards 0 and 1 hidden returns 2. The result is -1 or Count when no
		/// active card remains, which IsTargetIndexCardActive handles.
		/// </summary>
		private int GetNextIndex(int i)
		{
			if(mReverseAnim)
			{
				i--;
				while(i >= 0 && !mMarketItemViews[i].gameObject.activeInHierarchy)
				{
					i--;
				}
			}
			else
			{
				i++;
				while(i <= mMarketItemViews.Count-1 && !mMarketItemViews[i].gameObject.activeInHierarchy)
				{
					i++;
				}
			}
			return i;
		}

		private string GetAnimName(string baseAnimName)
		{
			string animName = baseAnimName;
			if(mReverseAnim)
			{
				// For example, MarketItemCardOut becomes MarketItemCardOutReverse.
				animName = string.Format("{0}{1}", animName, MarketItemCardReverseAnimationName);
			}
			return animName;
		}

		/// <summary>
		/// The bounds check runs first, so -1 or Count never indexes the list.
		/// </summary>
		private bool IsTargetIndexCardActive(int i)
		{
			if(mReverseAnim)
			{
				return i >= 0 && mMarketItemViews [i].gameObject.activeInHierarchy;
			}
			return i <= mMarketItemViews.Count-1 && mMarketItemViews [i].gameObject.activeInHierarchy;
		}

		/// <summary>
		/// Plays the clip on the next active item card. When none is left, the conversion card
		/// plays it instead, or failing that the shop card, so these single cards also join the
		/// chain.
		/// </summary>
		private void AnimateNextCard(int i, string animName)
		{
			i = GetNextIndex(i);
			if(IsTargetIndexCardActive(i))
			{
				mMarketItemViews[i].GetComponent<Animation>().Play(animName);
			}
			else if(mThirdTabPopup.gameObject.activeInHierarchy)
			{
				mThirdTabPopup.GetComponent<Animation>().Play(animName);
			}
			else if(mShopTabPopup.gameObject.activeInHierarchy)
			{
				mShopTabPopup.GetComponent<Animation>().Play(animName);
			}
		}

		public void AnimateNextCardLeave(int i)
		{
			AnimateNextCard(i, GetAnimName(MarketItemCardOutAnimationName));
		}

		public void AnimateNextCardEnter(int i)
		{
			AnimateNextCard(i, GetAnimName(MarketItemCardInAnimationName));
		}

		/// <summary>
		/// Only the last card of the chain acts. It reloads the cards for mNextType at its own x
		/// position and rewinds the scroll. It then starts the enter chain from just outside the
		/// list (-1 forward, Count in reverse), so GetNextIndex lands on the first active card.
		/// </summary>
		public void CompleteLeaveAnimation(int i)
		{
			if(NoMoreCardsToWait(i))
			{
				SetupMarketItem(mNextType, mMarketItemViews[i].transform.localPosition.x);
				mScrollRect.horizontalNormalizedPosition = 0f;
				if(mReverseAnim)
				{
					AnimateNextCardEnter(mMarketItemViews.Count);
				}
				else
				{
					AnimateNextCardEnter(-1);
				}
			}
		}

		public void CompleteEnterAnimation(int i)
		{
			if(NoMoreCardsToWait(i))
			{
				// Ends the swap started in SwapTab; until this runs, close clicks are ignored.
				MarketController.IsMarketBusy = false;
				mReverseAnim = false;
			}
		}

		/// <summary>
		/// Returns true when no active card remains in the animation direction. Reverse checks down
		/// to index 0 and forward up to Count-1, so the end card is included.
		/// </summary>
		private bool NoMoreCardsToWait(int i)
		{
			if(mReverseAnim)
			{
				i--;
				while(i >= 0)
				{
					if(mMarketItemViews[i].gameObject.activeInHierarchy)
					{
						return false;
					}
					i--;
				}
				return true;
			}
			else
			{
				i++;
				while(i <= mMarketItemViews.Count-1)
				{
					if(mMarketItemViews[i].gameObject.activeInHierarchy)
					{
						return false;
					}
					i++;
				}
				return true;
			}
		}

		public void Show(Action onClose, ResourceType type)
		{
			SetupForHoLaunch();
			// Cards are reloaded only when the requested type differs from the presenter's current
			// type.
			if(type != Presenter.MarketType)
			{
				mNextType = type;
				SetupMarketItem(type);
			}

			GUIManager.ShowPreloadedUI(this, onClose);
			ResourcesView.ChangeLayer(OpenLayer);
			RefreshMarket();
			// RefreshTabs selects the tab without animation. When Presenter.MarketType equals
			// mNextType, the SwapTab call it reaches starts no card animation.
			RefreshTabs();

			if (Presenter.MarketType == ResourceType.Cash)
			{
				// Cash opens are logged under Ruby, while other types use their enum name, for
				// example Markets;Energy;OpenMarket.
				string analyticsKey = string.Format("{0}OpenMarket", "Markets;Ruby;");
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("From", Scenes.CurrentScene.UnityScene);
				FenteRaAnalytics.LogEvent(analyticsKey, parameters);
			}
			else
			{
				string analyticsKey = string.Format("{0}OpenMarket", "Markets;" + Presenter.MarketType.ToString() + ";");
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("From", Scenes.CurrentScene.UnityScene);
				FenteRaAnalytics.LogEvent(analyticsKey, parameters);
			}
		}

		private void SetupForHoLaunch()
		{
			// In the hidden object scene, the listed buttons are disabled, the listed tabs are
			// hidden and the inventory slots are told to adapt.
			mIsHoLaunch = (Scenes.CurrentScene == Scenes.HiddenObjectScene);

			foreach(Button button in mHoLaunchDisable)
			{
				button.interactable = !mIsHoLaunch;
			}
			foreach(GameObject gameObject in mHoLaunchDisableTabs)
			{
				gameObject.SetActive(!mIsHoLaunch);
			}
			mInventoryItemViewLeft.SetupForHoLaunch(mIsHoLaunch);
			mInventoryItemViewMiddle.SetupForHoLaunch(mIsHoLaunch);  
			mInventoryItemViewRight.SetupForHoLaunch(mIsHoLaunch);
		}

		private void RefreshTabs()
		{
			// IndexOf relies on Presenter.MarketType being one of the types added in InitView.
			mTabControllers[mPossibleTypes.IndexOf(Presenter.MarketType)].OnTabClicked(false);
		}

		public void UpdateInventoryQuantity()
		{
			mInventoryItemViewLeft.PreOpen();
			mInventoryItemViewMiddle.PreOpen();
			mInventoryItemViewRight.PreOpen();
		}

		/// <summary>
		/// Fills the first itemModelList.Count cards and resets the rest; with three models and
		/// five cards, cards 3 and 4 are reset. The conversion card appears only for Star and the
		/// shop card only for None, in each case only when there are no models.
		/// </summary>
		private void SetupMarketItem(ResourceType type, float OriginalPositionX = 0)
		{
			mVideoAdsButton.SetupMarketType(type);
			List<MarketItemCardModel> itemModelList = Presenter.SetupMarketItem(RefreshMarket, OnItemBought, OnItemBoughtWithDexterDollar, type);

			for (int i = 0; i < mMarketItemViews.Count; i++)
			{
				if (i < itemModelList.Count)
				{
					LoadMarketItemGUI(itemModelList[i], i, OriginalPositionX);
				}
				else
				{
					mMarketItemViews [i].ResetView();
				}
			}

			if (itemModelList.Count == 0 && type == ResourceType.Star)
			{
				mThirdTabPopup.InitView(OriginalPositionX);
			}
			else
			{
				mThirdTabPopup.ResetView();
			}

			if (itemModelList.Count == 0 && type == ResourceType.None)
			{
				mShopTabPopup.InitView(OriginalPositionX);
			}
			else
			{
				mShopTabPopup.ResetView();
			}
		}

		private void OnItemBought(MarketItem.Item boughtItem)
		{
			StarterPackBundlePackConfig starterPackConfig = SwrveConfig.Get<StarterPackBundlePackConfig>();
			// Logs an extra click event with the remaining time when the bought item is the
			// configured starter pack bundle.
			if (boughtItem.mUID.Equals(starterPackConfig.TargetBundle))
			{
				string analyticsKey = "Markets.StarterPack.Clicked";
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("TimeLeft", (int) starterPackConfig.TimeLeft());
				FenteRaAnalytics.LogEvent(analyticsKey, parameters);
			}
			Presenter.TriggerItemBought(boughtItem);
			RefreshInventory();
		}

		private void OnItemBoughtWithDexterDollar(MarketItem.Item boughtItem)
		{
			Presenter.TriggerItemBoughtWithDexterDollars(boughtItem);
			RefreshInventory();
		}

		public void OnNotEnoughCash()
		{
			// Goes to the Cash tab through its controller, so the tab visuals and the cards change
			// together.
			mTabControllers[mPossibleTypes.IndexOf(ResourceType.Cash)].OnTabClicked();
		}

		private void RefreshInventory()
		{
			// Each slot goes through Unity's object check before its feedback starts.
			if (mInventoryItemViewLeft)
			{
				mInventoryItemViewLeft.StartFeedback();
			}
			if (mInventoryItemViewMiddle)
			{
				mInventoryItemViewMiddle.StartFeedback();
			}
			if (mInventoryItemViewRight)
			{
				mInventoryItemViewRight.StartFeedback();
			}
		}

		private void RefreshMarket()
		{
			Presenter.CheckForStarterPackEnd();

			RefreshInventory();
		}

		private void SetupInventory()
		{
			LoadInventoryItemGUI(EconomyConfig.EnergyPackType.Small, mInventoryItemViewLeft);
			LoadInventoryItemGUI(EconomyConfig.EnergyPackType.Medium, mInventoryItemViewMiddle);
			LoadInventoryItemGUI(EconomyConfig.EnergyPackType.Large, mInventoryItemViewRight);
		}

		private void LoadInventoryItemGUI(EconomyConfig.EnergyPackType packType, MarketInventoryItemController item)
		{
			// Setup Inventory Power Ups ...
			item.Init(packType, OnInventoryItemUsed);

			// Until the market inventory step is learned, the Medium pack gets a halo target with
			// the marketinventory id.
			if (!FTUEUtils.FTUEData.MarketInventoryLearned.Get() && packType == EconomyConfig.EnergyPackType.Medium)
			{
				HaloTarget halo = item.gameObject.AddComponent<HaloTarget>();
				halo.UniqueID = "marketinventory";
			}
		}

		private void LoadMarketItemGUI(MarketItemCardModel itemModel, int position, float positionX)
		{
			mMarketItemViews[position].InitView(Presenter.MarketType, itemModel, positionX);
			mMarketItemViews [position].DisplayPrice();
		}

		/* Call to Presenter */
		private void OnInventoryItemUsed(EconomyConfig.EnergyPackType packType)
		{
			// The pack is applied first, then its feedback plays.
			Presenter.OnInventoryItemUsed(packType);
			Presenter.TriggerInventoryUsedFeedback(packType);
		}

		// <!---- Click Action ----
		public void OnScrollBarChangeValue(Vector2 value)
		{
		}

		public void OnCloseClicked()
		{
			// Ignored while a tab swap animation is running.
			if (!MarketController.IsMarketBusy)
			{
				Close();
			}
		}

		private void Close()
		{
			CloseGui();
		}

		public override void OnCloseCompleted()
		{
			// Puts ResourcesView back on the close layer before the base close handling runs.
			ResourcesView.ChangeLayer(CloseLayer);
			base.OnCloseCompleted();
		}

		public void CloseIfOpen()
		{
			if (IsActive)
			{
				Close();
			}
		}

		public void RefreshMarketItems()
		{
			// Refreshes the price and deal on every card, including cards that were reset.
			foreach (MarketItemCardView card in mMarketItemViews)
			{
				card.DisplayPrice();
				card.SetupDeal();
			}
		}

		public void OnTabClick(int i)
		{
			// Indices beyond the list of possible types are ignored.
			if(i < mPossibleTypes.Count)
			{
				SwapTab(mPossibleTypes[i]);
			}
		}

		public void SwapTab(ResourceType type)
		{
			// Tab type is different than current type displayed
			if(type != mNextType)
			{
				// mNextType is set before the chain starts so that CompleteLeaveAnimation loads
				// the new type. The busy flag holds until CompleteEnterAnimation clears it.
				mNextType = type;
				MarketController.IsMarketBusy = true;
				if(mReverseAnim)
				{
					// The chain starts just outside the list, so the first active card in that
					// direction animates first.
					AnimateNextCardLeave(mMarketItemViews.Count);
				}
				else
				{
					AnimateNextCardLeave(-1);
				}
			}
		}

		public void OnSwapLeft()
		{
			if (mIsHoLaunch)
			{
				return;
			}
			mReverseAnim = true;
			// Finds the current type and clicks the tab before it. If the type is at index 0 or
			// not found, this wraps to the last tab; for example, with Cash, Energy, None and Cash
			// shown, the shop tab opens.
			for(int i = 1; i<mPossibleTypes.Count; i++)
			{
				if(mPossibleTypes[i] == Presenter.MarketType)
				{
					mTabControllers[i-1].OnTabClicked();
					return;
				}
			}
			mTabControllers[mPossibleTypes.Count - 1].OnTabClicked();
		}

		public void OnSwapRight()
		{
			if (mIsHoLaunch)
			{
				return;
			}
			mReverseAnim = false;
			// Mirrors OnSwapLeft: it clicks the next tab and wraps from the last type back to tab
			// 0.
			for(int i = 0; i < mPossibleTypes.Count-1; i++)
			{
				if(mPossibleTypes[i] == Presenter.MarketType)
				{
					mTabControllers[i+1].OnTabClicked();
					return;
				}
			}
			mTabControllers[0].OnTabClicked();
		}

		public void OnDragEnd()
		{
			// A swap needs two drag ends in a row at the same edge. Ending at x 1 twice swaps
			// right, and ending at x 0 twice swaps left; any drag that ends between the edges
			// resets both counts.
			if(mScrollRect.normalizedPosition.x >= 1)
			{
				mValidRightScrollToSwap++;
				mValidLeftScrollToSwap = 0;
			}
			else if (mScrollRect.normalizedPosition.x <= 0)
			{
				mValidLeftScrollToSwap++;
				mValidRightScrollToSwap = 0;
			}
			else
			{
				mValidLeftScrollToSwap = 0;
				mValidRightScrollToSwap = 0;
			}

			if(mValidRightScrollToSwap == 2)
			{
				OnSwapRight();
				mValidRightScrollToSwap = 0;
			}
			else if(mValidLeftScrollToSwap == 2)
			{
				OnSwapLeft();
				mValidLeftScrollToSwap = 0;
			}
		}

		public void OpenCBSURL()
		{
			// The configured shop URL is formatted with the current language as its {0} argument.
			string url = string.Format(SwrveConfig.Get<UrlsConfig>().CBSShopURL, LocalizationManager.CurrentLanguage);
			Application.OpenURL(url);
		}
	}
}
