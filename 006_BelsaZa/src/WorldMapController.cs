using System;
using System.Collections.Generic;
using BelsaZa;
using CoreEngine.BundleManager;
using CoreEngine.Social;
using DarkTonic.MasterAudio;
using FenteRa.Analytics;
using Taldavex.Promise;
using UnityEngine;

/// <summary>
/// The world map scene: one marker per playable case, in the order the story gives, with the
/// state its save gives it (a case reached is new, its wall passed makes it unlocked, the others
/// are locked); the menu bar and the resource bar on top. A click on a reached case opens its
/// wall while the wall stands, else its info popup, from which the case is downloaded and
/// launched. Popups opened from the map stop the map from moving while they are shown. Once past
/// the tutorial, arriving on the map refreshes the mailbox's notifications, shows the tournament
/// icon and the ads theater, a finished tournament round's result, then the tournament again after
/// a tournament scene or the daily reward on a new day of the streak.
/// </summary>
public class WorldMapController : MonoBehaviour, IResourceTranslationController, ITutorialSceneController
{
	private const string WorldMapLocation = "WorldMap";

	/// <summary>
	/// Popups shown on the map during this session (the retention system counts its own).
	/// </summary>
	public static int ShownPopups;

	/// <summary>
	/// Set when the last case has been finished: the map then opens on the last case reached.
	/// </summary>
	public static bool ShouldTranslateToLastCase;

	/// <summary>
	/// Set when the save has moved the day streak: the map then opens the daily reward.
	/// </summary>
	public static bool ShouldShowDailyReward;

	[SerializeField]
	private GameObject mTutorialBoxContainer;

	[SerializeField]
	private GameObject mHaloMaskContainer;

	[SerializeField]
	private GameObject mMarkersContainer;

	[SerializeField]
	private GameObject mMenuBarContainer;

	[SerializeField]
	private GameObject mResourcesContainer;

	[SerializeField]
	private Transform mAdsTheaterContainer;

	[SerializeField]
	private CameraZoom mCameraZoom;

	private readonly List<WorldmapMarkerModel> mMarkerModels = new List<WorldmapMarkerModel>();
	private readonly List<WorldmapMarkerView> mMarkerViews = new List<WorldmapMarkerView>();
	private ResourcesModel mResourcesModel;
	private WorldmapMenuBarModel mMenuBarModel;
	private Action<float> mZoomChangedEvent = zoom => { };
	private float mLastZoom = float.NaN;
	private int mMovementLocks;

	public event Action<float> ZoomChangedEvent
	{
		add    { mZoomChangedEvent += value; }
		remove { mZoomChangedEvent -= value; }
	}

	public GameObject TutorialBoxContainer { get { return mTutorialBoxContainer; } }
	public GameObject HaloMaskContainer { get { return mHaloMaskContainer; } }
	public WorldmapMenuBarView MenuBarView { get; private set; }
	public ResourcesView ResourcesView { get; private set; }

	/// <summary>
	/// The first case of the map, which the first tutorial points at.
	/// </summary>
	public WorldmapMarkerModel FirstCaseMarkerModel { get { return mMarkerModels.Count > 0 ? mMarkerModels[0] : null; } }
	public WorldmapMarkerView FirstCaseMarker { get { return mMarkerViews.Count > 0 ? mMarkerViews[0] : null; } }

	public float NormalizedZoom { get { return mCameraZoom != null ? Mathf.Clamp01(mCameraZoom.mZoomPower) : 0f; } }

	/// <summary>
	/// A case info popup can be closed once the first-time tutorial is over.
	/// </summary>
	public bool CanCloseCurrentCase { get { return FTUEUtils.IsFtueCompleted; } }

	/// <summary>
	/// No popup is open on the map (each open popup locks the background movement).
	/// </summary>
	public bool CanOpenPopup { get { return mMovementLocks == 0; } }

	public void Start()
	{
		NavigationController.CurrentLocation = WorldMapLocation;
		MarketListenerHelper.SetOpenMarketCallback(OpenMarketOnResource);
		FenteRaAnalytics.LogEvent("Menus;Open;WorldMap");
		Populate().Then(() => { LoadingController.End(); }).Done();
	}

	public void Update()
	{
		float zoom = NormalizedZoom;
		if (zoom != mLastZoom)
		{
			mLastZoom = zoom;
			mZoomChangedEvent(zoom);
		}
	}

	public void OnDestroy()
	{
		MarketListenerHelper.ClearOpenMarketCallback();
		FenteRaAnalytics.LogEvent("Menus;Close;WorldMap");

		foreach (WorldmapMarkerModel model in mMarkerModels)
		{
			model.Dispose();
		}
		mMarkerModels.Clear();
		mMarkerViews.Clear();
		if (mMenuBarModel != null)
		{
			mMenuBarModel.Dispose();
			mMenuBarModel = null;
		}
		if (mResourcesModel != null)
		{
			mResourcesModel.Dispose();
			mResourcesModel = null;
		}
		mZoomChangedEvent = zoom => { };
	}

	/// <summary>
	/// Builds the markers from the playable cases, then shows them with the menu bar and the
	/// resource bar.
	/// </summary>
	private IPromise Populate()
	{
		SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
		return GameData.Instance.GetPlayableCasesInOrder(user).ThenAsync(cases =>
		{
			MarkReachedCases(cases, user);
			for (int i = 0; i < cases.Count; i++)
			{
				mMarkerModels.Add(new WorldmapMarkerModel(CreateMarkerDescription(cases[i], i + 1, user), this));
			}

			var promises = new List<IPromise>();
			foreach (WorldmapMarkerModel model in mMarkerModels)
			{
				promises.Add(ShowMarker(model));
			}

			mResourcesModel = new ResourcesModel(OnResourceClicked, FTUEUtils.FTUEData.ResourceToBeLearned, null, FTUEUtils.IsFtueCompleted);
			promises.Add(GUIManager.ShowUI<ResourcesView>(mResourcesModel, () => { }, false, mResourcesContainer, false, false, true)
				.Then(resourcesView => ResourcesView = resourcesView));

			if (FTUEUtils.IsFtueCompleted)
			{
				TournamentUtils.InitTournament();
				GameContext.RefreshNotifications(() => { if (MenuBarView != null) MenuBarView.UpdateMessages(); });
				mMenuBarModel = new WorldmapMenuBarModel(this);
				promises.Add(GUIManager.ShowUI<WorldmapMenuBarView>(mMenuBarModel, () => { }, false, mMenuBarContainer, true, false, true)
					.Then(menuBarView => MenuBarView = menuBarView));
				promises.Add(GUIManager.ShowUI<FortuneWheelButtonView>(new FortuneWheelButtonModel(null), () => { }, false, mMenuBarContainer, true, false, true));
				TournamentConfig.Tournament tournament = TournamentUtils.CurrentTournament;
				var tournamentIcon = new TournamentIconModel(this, tournament != null && tournament.IsAvailable, SwrveConfig.Get<HappyHoursConfig>().IsHappyHourActive, OnTournamentEnd);
				promises.Add(GUIManager.ShowUI<TournamentIconView>(tournamentIcon, () => { }, false, mMenuBarContainer, true, false, true));
				promises.Add(AdsTheaterView.LoadView(mAdsTheaterContainer, this));
			}

			return Deferred<object>.When(promises.ToArray());
		}).Then(() =>
		{
			if (ShouldTranslateToLastCase)
			{
				ShouldTranslateToLastCase = false;
				TranslateToLastCase();
			}
			if (FTUEUtils.IsFtueCompleted)
			{
				// The arrival popups wait for the loading screens to be gone.
				LoadingController.DelayCallbackAfterLoading(() => TournamentUtils.ShowResultIfNeeded(this, ShowArrivalPopups));
			}
		});
	}

	/// <summary>
	/// After a tournament scene the tournament opens again; else, on a new day of the streak, the
	/// daily reward.
	/// </summary>
	private void ShowArrivalPopups()
	{
		if (TournamentUtils.ShowTournamentViewOnWorldMap)
		{
			TournamentUtils.ShowTournamentPopup(this, null);
		}
		else if (ShouldShowDailyReward)
		{
			ShouldShowDailyReward = false;
			ShownPopups++;
			mMenuBarModel.OpenDailyGift();
		}
	}

	/// <summary>
	/// The round has ended on the map: the next one is taken and the result of the last is shown.
	/// </summary>
	private void OnTournamentEnd()
	{
		TournamentUtils.InitTournament();
		TournamentUtils.ShowResultIfNeeded(this, null);
	}

	/// <summary>
	/// Centres the map on the last case reached.
	/// </summary>
	private void TranslateToLastCase()
	{
		WorldmapMarkerModel lastCase = mMarkerModels.FindLast(marker => marker.New);
		WorldmapMarkerView view = lastCase != null ? GetMarkerView(lastCase) : null;
		if (view == null || mCameraZoom == null)
		{
			return;
		}

		Vector3 target = view.transform.position;
		mCameraZoom.transform.position = new Vector3(target.x, target.y, mCameraZoom.transform.position.z);
	}

	/// <summary>
	/// Arriving from a case's last task (its next-case wall) completes that case. The first case,
	/// and each case after a completed one, is reached: it becomes new, its wall starts counting
	/// from now, and it is the last case available.
	/// </summary>
	private static void MarkReachedCases(List<CaseData> cases, SaveData.UserData user)
	{
		if (NavigationController.CurrentTaskData is NextCaseData && !string.IsNullOrEmpty(user.CurrentCase.Get()))
		{
			user.GetCaseData(user.CurrentCase.Get()).IsCompleted.Set(true);
		}

		for (int i = 0; i < cases.Count; i++)
		{
			if (i > 0 && !user.GetCaseData(cases[i - 1].Case.CaseName).IsCompleted.Get())
			{
				break;
			}

			string caseName = cases[i].Case.CaseName;
			SaveData.CaseData saved = user.GetCaseData(caseName);
			if (!saved.IsNewCase.Get() && !saved.IsUnlockedCase.Get())
			{
				saved.IsNewCase.Set(true);
				saved.CaseWallStartTime.Set(DexterUtils.CountdownTimer.GetTimestamp(TaldavexSingleton.CurrentTime));
			}
			user.LastAvailableCaseName.Set(caseName);
			user.LastAvailableCaseNumber.Set(i + 1);
		}
	}

	/// <summary>
	/// The marker of a case as its save says: a case is new once reached (new or unlocked), locked
	/// while its wall has not been passed, current when it is the user's current case; its stars
	/// are the case's stars; its number is its place among the playable cases.
	/// </summary>
	private WorldmapMarkerModel.Description CreateMarkerDescription(CaseData caseData, int number, SaveData.UserData user)
	{
		string caseName = caseData.Case.CaseName;
		SaveData.CaseData saved = user.GetCaseData(caseName);

		long totalBytes = 0;
		foreach (IDownload bundle in NavigationController.ListCaseBundles(caseName).Values)
		{
			totalBytes += bundle.TotalBytes;
		}

		return new WorldmapMarkerModel.Description
		{
			Name = caseName,
			Number = number,
			Current = user.CurrentCase.Get() == caseName,
			New = saved.IsNewCase.Get() || saved.IsUnlockedCase.Get(),
			Locked = !saved.IsUnlockedCase.Get(),
			Position = caseData.Position,
			StarCount = saved.CachedStarsTotal.Get(),
			DownloadProgress = NavigationController.CaseDownloadProgress(caseName),
			OnClicked = OnMarkerClicked,
			FriendsAtCase = new List<UserDetail>(),
			CaseTotalBytes = totalBytes,
			Translated = !LocalizationManager.IsFallingBack
		};
	}

	private IPromise ShowMarker(WorldmapMarkerModel model)
	{
		return GUIManager.ShowUI<WorldmapMarkerView>(model, () => { }, false, mMarkersContainer, true, false, true).Then(view =>
		{
			view.transform.localPosition = model.Position;
			mMarkerViews.Add(view);
			if (model.ComingSoon)
			{
				view.ChangeStateToComingSoon();
			}
		});
	}

	private WorldmapMarkerView GetMarkerView(IWorldmapMarkerModel model)
	{
		return mMarkerViews.Find(view => view.Model == model);
	}

	/// <summary>
	/// A reached case whose wall stands opens the wall; a case unlocked opens its info popup.
	/// </summary>
	private void OnMarkerClicked(IWorldmapMarkerModel model)
	{
		foreach (WorldmapMarkerModel other in mMarkerModels)
		{
			if (other != model)
			{
				other.Selected = false;
			}
		}

		if (!model.New)
		{
			return;
		}

		LockBackgroundMovement();
		WorldmapMarkerView markerView = GetMarkerView(model);
		GameObject container = markerView != null ? markerView.CaseInfoPopupContainer : null;
		if (model.Locked)
		{
			GUIManager.ShowUI<WorldmapNewCaseUnlockView>(new WorldmapNewCaseUnlockModel(model, this, OnCaseUnlocked), () => { }, true).Done();
		}
		else
		{
			GUIManager.ShowUI<WorldmapCaseInfoView>(new WorldmapCaseInfoModel(model, DownloadCase, LaunchCase), UnlockBackgroundMovement, false, container, true, false, true).Done();
		}
	}

	/// <summary>
	/// The wall of the case has been passed: the case is unlocked in the save and on its marker.
	/// </summary>
	private void OnCaseUnlocked(string caseName)
	{
		SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
		user.GetCaseData(caseName).IsUnlockedCase.Set(true);
		TaldavexSingleton.Context.Save(false);

		WorldmapMarkerModel model = mMarkerModels.Find(marker => marker.Name == caseName);
		if (model != null)
		{
			model.Locked = false;
		}
	}

	private void DownloadCase(string caseName)
	{
		WorldmapMarkerModel model = mMarkerModels.Find(marker => marker.Name == caseName);
		NavigationController.RequestCaseDownload(caseName).Then(bundles =>
		{
			if (model != null)
			{
				model.DownloadProgress = NavigationController.CaseDownloadProgress(caseName);
			}
		}).Catch(e =>
		{
			Debug.LogException(e);
			if (model != null)
			{
				model.ForceDownloadProgress(NavigationController.CaseDownloadProgress(caseName));
			}
		}).Done();
	}

	/// <summary>
	/// The case becomes the user's current case and its scene is loaded with its bundles.
	/// </summary>
	private void LaunchCase(IWorldmapMarkerModel model, bool share)
	{
		SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
		user.CurrentCase.Set(model.Name);

		NavigationController.NextCaseName = model.Name;
		NavigationController.CurrentCase = model.Name;
		NavigationController.CurrentCaseNumber = model.Number;
		CaseFlowContext.CurrentCaseNumber = model.Number;

		NavigationController.LoadScene(Scenes.CaseScene, new string[] { model.Name });
	}

	public void LockBackgroundMovement()
	{
		mMovementLocks++;
		SetBackgroundMovement(false);
	}

	public void UnlockBackgroundMovement()
	{
		mMovementLocks = Mathf.Max(0, mMovementLocks - 1);
		if (mMovementLocks == 0)
		{
			SetBackgroundMovement(true);
		}
	}

	private void SetBackgroundMovement(bool enabled)
	{
		if (mCameraZoom != null)
		{
			mCameraZoom.ZoomEnabled = enabled;
			mCameraZoom.TranslateEnabled = enabled;
		}
	}

	private void OnResourceClicked(ResourceType type)
	{
		if (CanOpenPopup && (type == ResourceType.Energy || type == ResourceType.Cash))
		{
			OpenMarketOnResource(type, null);
			MasterAudio.PlaySoundAndForget("ButtonClickSound");
		}
	}

	public void OpenMarketOnResource(ResourceType type, Action callback = null)
	{
		LockBackgroundMovement();
		MarketController.OpenMarket(type, () =>
		{
			UnlockBackgroundMovement();
			if (callback != null)
			{
				callback();
			}
		}, this);
	}

	/// <summary>
	/// Opens the market at the end of the frame, once the popup that asked for it has closed.
	/// </summary>
	public void OpenMarketDelayed(ResourceType type, Action callback)
	{
		this.DelayActionNextFrame(() => OpenMarketOnResource(type, callback));
	}

	/// <summary>
	/// The tournament popup gives way to the market and comes back when the market closes.
	/// </summary>
	public void OpenMarketForTournament(ChallengeFriendView tournamentView)
	{
		tournamentView.CloseGui();
		OpenMarketOnResource(ResourceType.Cash, () => TournamentUtils.ShowTournamentPopup(this, null));
	}

	/// <summary>
	/// The tournament popup gives way to an error (the connection error when no message is
	/// given); when reopen is set, the tournament popup comes back when the error closes.
	/// </summary>
	public void OpenErrorMessageFromTournament(string message, bool reopen, ChallengeFriendView tournamentView)
	{
		tournamentView.CloseGui();
		Action onClose = () =>
		{
			if (reopen)
			{
				TournamentUtils.ShowTournamentPopup(this, null);
			}
		};

		if (string.IsNullOrEmpty(message))
		{
			GUIManager.ShowUI<InternetConnexionFailView>(new InternetConnexionFailModel(), onClose, true, null, true, false, true).Done();
		}
		else
		{
			GenericMessagePopup.Show("POPUP_ERROR_TITLE", message, onClose);
		}
	}

	public void ShowLimitedTimeOfferPopupWorldMap()
	{
		LockBackgroundMovement();
		StateMachine.DynamicConversionSystem.ShowLimitedTimeOfferPopup(UnlockBackgroundMovement, () => { });
	}

	/// <summary>
	/// A world-map video watched to its end gives cash: the full amount for the first video, the
	/// reduced amount afterwards.
	/// </summary>
	public void VideoAdsCallback(bool isFinished)
	{
		if (isFinished)
		{
			VideoAdsConfig config = SwrveConfig.Get<VideoAdsConfig>();
			int quantity = UnityAdsHelper.GetViewCount(ContextualAds.Worldmap) == 1 ? config.WorldmapFullCash : config.WorldmapReducedCash;
			ResourcesHelper.GiveResource(ResourceType.Cash, quantity);
			TaldavexSaveExtensions.Save(TaldavexSingleton.Context);
			InventoryItemBeenUsed(ResourceType.Cash, quantity, null, null);
		}
	}

	public void InventoryItemBeenUsed(ResourceType resourceType, int energyGain, Action onAnimEnd, Action onResourceTick, RectTransform startTransform = null)
	{
		var uiEvent = UIEventManager.CurrentEvent;
		if (uiEvent == null || ResourcesView == null)
		{
			return;
		}

		ResourceTranslationFXGenerator.LaunchAnimationSequence(resourceType, energyGain, uiEvent.Sender.transform.position,
			ResourcesView.GetResourceIconPosition(resourceType), onAnimEnd, true, onResourceTick: onResourceTick, startTransform: startTransform);
	}

	public void InventoryItemBeenUsedReverse(ResourceType resourceType, int cost, Action onAnimEnded)
	{
		new LaunchTaskUtil(ResourcesView.GetResourceIconPosition, mResourcesModel.FakeRemoveUserResource)
			.InventoryItemBeenUsedReverse(resourceType, cost, onAnimEnded);
	}
}
