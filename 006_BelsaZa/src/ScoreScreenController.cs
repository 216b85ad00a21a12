/*
 * Runs the post-hidden-object score screen. Start builds the model and loads the view hidden, and
 * StartScoreScreen later reveals it and wires the model's animation events to handlers. Those
 * handlers open the resources bar and drive its star, XP and cash counters. When the scene was
 * just mastered, they also create and show a fortune wheel. The controller also handles replay,
 * with its energy cost and helper reward, and the return to the world map. Listeners learn when
 * the animations finish or the player quits through two public events.
 */
using CoreEngine.SwrveCore;
using DG.Tweening;
using Taldavex;
using Taldavex.Analytics;
using static ArticyEngine.ArticyWrapper;
using FenteRa.Navigation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Taldavex.Data;
using Taldavex.Platform;
using Taldavex.Singleton;
using Taldavex.Context;
using Taldavex.Promise;
using Taldavex.Network;
using AdvertisingApi;
using FenteRa.Advertising;
using CoreEngine.UI;
using FenteRa.Review;
using System.Linq;
using CoreEngine.Core;
using CoreEngine.Components;
using CoreEngine.SocialEngine;
using CoreEngine.SocialEngine.Data.Swrve;
using CoreEngine.SwrveCore.Analytics;
using CoreEngine.SwrveCore.Flags;
using Signal = FenteRa.Analytics.Signal;
using CoreEngine.SwrveCore.IAP.Analytics;
using CoreEngine.SwrveCore.Scenes;
using CoreEngine.Utils;
using CoreEngine.SwrveCore.Segments;
using CoreEngine.SwrveCore.Progression.Analytics;
using CoreEngine.Social;
using Assets.Scripts.Utils.Events;
using FenteRa.CS;
using BelsaZa;

public class ScoreScreenController : MonoBehaviour, IResourceTranslationController, IScoreSceneController
{
    #region Events

    /// <summary>
    /// Starts with an empty delegate so it can be invoked without a null check; later removals of
    /// other handlers leave that empty entry in place.
    /// </summary>
    private event System.Action mOnAnimationCompleted = () => { };
    public event System.Action OnAnimationCompleted
    {
        add
        {
            mOnAnimationCompleted += value;
        }
        remove
        {
            mOnAnimationCompleted -= value;
        }
    }

    private event System.Action mQuitScoreScreen = () => { };
    public event System.Action QuitScoreScreen
    {
        add
        {
            mQuitScoreScreen += value;
        }
        remove
        {
            mQuitScoreScreen -= value;
        }
    }
    #endregion

    /// <summary>
    /// Energy below this value (so 19, but not 20) makes OpenInviteFriendsIfNeeded offer the app
    /// invite popup.
    /// </summary>
    private const int EnergyLowThresold = 20;
    private const float TotalStarsInHO = 5f;

    #region InspectorFields
    [SerializeField]
    private HiddenObjectSceneController mHoSceneController;
    #endregion

    #region Models
    private ScoreScreenModel mScoreScreenModel;
    private ResourcesModel mResourcesModel;
    #endregion

    private ResourcesView mResourcesView;
    public ScoreScreenModel.ScoreData Scores;
    private FortuneWheelModel mWheelModel;
    private ScoreScreenView mView;

    private UnityEngine.UI.GraphicRaycaster mViewGraphicRaycaster;

    /// <summary>
    /// True only when this run raised the star level and reached the full 5 stars: old 4 to new 5
    /// gives true, while old 5 to new 5 gives false because the scene was already mastered.
    /// </summary>
    bool HoWasJustMastered
    {
        get
        {
            return (Scores.NewHoStarLevel > Scores.OldHoStarLevel && Scores.NewHoStarLevel == TotalStarsInHO);
        }
    }

    void Start()
    {
        // The second argument is true when the case flow's current clue is not a new one.
        mScoreScreenModel = new ScoreScreenModel(Scores, !CaseFlowContext.Current.IsNewClue);

        // Skip the ScoreScreen loading if the scoreScreen option is true.
        // If the ftue is completed, we don't skip it
        if (FTUEUtils.IsFtueCompleted || !FTUEUtils.FTUEData.SkipScoreScreen.Get())
        {
            // The view is loaded inactive with its raycaster off, so it stays invisible and
            // ignores input until StartScoreScreen turns both on. If the FTUE skip option
            // suppresses it, mView stays null.
            GUIManager.ShowUI<ScoreScreenView>(mScoreScreenModel)
                .Then((newView) =>
                {
                    mView = newView;
                    mViewGraphicRaycaster = mView.GetComponent<UnityEngine.UI.GraphicRaycaster>();
                    mViewGraphicRaycaster.enabled = false;
                    mView.gameObject.SetActive(false);
                }
                ).Done();
        }

    }

    /// <summary>
    /// Start the scorescreen by enabling its view and starting callbacks
    /// Fortune  wheel model creationis here
    /// </summary>
    public void StartScoreScreen()
    {
        // Handlers are attached before the view is shown so that no model event fired during
        // DisplayScores is missed. This method expects the view from Start to have already
        // arrived.
        RegisterCallbacks();
        mView.gameObject.SetActive(true);
        mViewGraphicRaycaster.enabled = true;
        mView.DisplayScores(Scores);

        if (HoWasJustMastered || CheatMenu.ToggleVal("SpinWheel"))
        {
            // The wheel is created here only after the tactical booster has been learned.
            // Otherwise mWheelModel stays null, and OnFifthStarFilledByAd evaluates the mastery
            // case again.
            if (FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
            {
                SaveData.MetricsData metricsData = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
                metricsData.NumberOfHOMastered.Value++;

                mWheelModel = new FortuneWheelModel(true, mHoSceneController);
            }
        }
    }

    /// <summary>
    /// Unregister the callback and destroy the view (only the starrank and the fortune wheels)
    /// </summary>
    private void CleanUp()
    {
        // Both views are closed and nulled, so running this a second time does not close a view
        // twice.
        UnregisterCallbacks();

        if (mResourcesView != null)
        {
            mResourcesView.CloseGui();
            mResourcesView = null;
        }

        if (mView != null)
        {
            mView.CloseGui();
            mView = null;
        }
    }

    private void OnDestroy()
    {
        CleanUp();
        // Passing false clears every DOTween tween, not only this screen's, while keeping the
        // DOTween instance itself.
        DG.Tweening.DOTween.Clear(false);
    }

    private void RegisterCallbacks()
    {
        mScoreScreenModel.OnScoreAnimationShowed += OnHideGUI;
        mScoreScreenModel.OnStarAnimationShowed += OnStarAnimationShowed;
        mScoreScreenModel.OnRewardAnimationShowed += OnRewardAnimationShowed;
        mScoreScreenModel.OnQuitScoreScreen += OnQuitScoreScreen;
        mScoreScreenModel.OnReplay += Replay;
        mScoreScreenModel.OnReward += Reward;
        mScoreScreenModel.OnFifthStarFilledByAd += OnFifthStarFilledByAd;
    }

    private void UnregisterCallbacks()
    {
        mScoreScreenModel.OnScoreAnimationShowed -= OnHideGUI;
        mScoreScreenModel.OnStarAnimationShowed -= OnStarAnimationShowed;
        mScoreScreenModel.OnRewardAnimationShowed -= OnRewardAnimationShowed;
        mScoreScreenModel.OnQuitScoreScreen -= OnQuitScoreScreen;
        mScoreScreenModel.OnReplay -= Replay;
        mScoreScreenModel.OnReward -= Reward;
        mScoreScreenModel.OnFifthStarFilledByAd -= OnFifthStarFilledByAd;
    }

    /// <summary>
    /// Called when the score part of the animation is finished
    /// </summary>
    public void OnHideGUI()
    {
        // While the FTUE is incomplete, Experience is added to the resources shown, and the view's
        // ShowExperience request is routed to the resources bar.
        List<ResourceType> resources = FTUEUtils.FTUEData.ResourceToBeLearned;
        if (!FTUEUtils.IsFtueCompleted)
        {
            resources.Add(ResourceType.Experience);
            mView.ShowExperience += ShowExperience;
        }

        // In a tournament no ResourcesModel or ResourcesView is created, so the handlers that use
        // them have nothing to update in that mode.
        if(NavigationController.IsTournament)
        {
            mHoSceneController.HideTopGUI();
            mHoSceneController.ChangeBottomGUI();
        }
        else
        {
            mResourcesModel = new ResourcesModel(Scores.OldXP, Scores.OldUserStarCount, Scores.OldCash, Scores.Level, Scores.OldMaxXp, resources);
            GUIManager.ShowUI<ResourcesView>(mResourcesModel)
             .Then((resourcesView) =>
             {
                 mResourcesView = resourcesView;
                 mHoSceneController.HideTopGUI();
                 mHoSceneController.ChangeBottomGUI();
             }
            ).Done();
        }
    }

    /// <summary>
    /// Go to the world map after updating the ranking
    /// </summary>
    public static void GoToWorldMapDelayed()
    {
        if (TournamentUtils.CurrentTournament != null)
        {
            // Both requests are sent with empty callbacks, so their results are ignored here.
            TournamentUtils.CurrentTournament.Leaderboard(a=>{});
            TournamentUtils.CurrentTournament.CumulatedScore(a=>{});
        }

        // The world map is told to open the tournament view only while the tournament is still
        // available.
        if (TournamentUtils.CurrentTournament != null && TournamentUtils.CurrentTournament.IsAvailable)
        {
            TournamentUtils.ShowTournamentViewOnWorldMap = true;
        }

        LoadingController.ForceSpecificLoading(LoadingController.LoadingScreenType.Default);
        NavigationController.LoadScene(Scenes.WorldMap);
    }

    /// <summary>
    /// Called when the view ask us to show the experience (be re-show at this point) (above the starrank perhaps)
    /// </summary>
    public void ShowExperience()
    {
        mResourcesView.ShowResourceForTheFirstTime(ResourceType.Experience);
    }

    /// <summary>
    /// Called when the scoredata is destroyed (so, we've seen the score screen) after showing stars
    /// </summary>
    public void OnStarAnimationShowed()
    {
        // Animates the star counter from the old total to the new total.
        mResourcesModel.SetStars(Scores.OldUserStarCount, Scores.NewUserStarCount);
    }

    /// <summary>
    /// Called when the animation was finished and we were offered a reward. We've seen the animation and the reward has been consumed
    /// </summary>
    private void OnFifthStarFilledByAd()
    {
        // The wheel model may already exist from StartScoreScreen; in that case this handler
        // neither counts the mastery again nor reports achievements, and it only shows the wheel.
        if (mWheelModel == null)
        {
            // Here an incomplete FTUE also qualifies, so even a scene that was not mastered counts
            // as mastered.
            if (HoWasJustMastered || !FTUEUtils.IsFtueCompleted || CheatMenu.ToggleVal("SpinWheel"))
            {
                if (FTUEUtils.IsFtueCompleted)
                {
                    // Achievements are reported only after the FTUE is complete, but the mastery
                    // metric below is incremented in either case.
                    AchievementManager.ReportCountAchievementById("masterxhoseasy", 1);
                    AchievementManager.ReportCountAchievementById("masterxhos_step2", 1);
                    AchievementManager.ReportCountAchievementById("masterxhoshard", 1);
                }

                SaveData.MetricsData metricsData = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
                metricsData.NumberOfHOMastered.Value++;

                if (FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
                {
                    mWheelModel = new FortuneWheelModel(true, mHoSceneController);
                }
            }
        }

        // Called even when no wheel model was created; ShowFortuneWheel then does nothing.
        ShowFortuneWheel();
    }

    public void OnRewardAnimationShowed()
    {
        // XP animates from OldXP to OldXP + XPGained, for example from 120 with 30 gained to 150,
        // while cash animates to the user's current balance rather than to a value derived from
        // Scores.
        mResourcesModel.SetExperience(Scores.OldXP, Scores.OldXP + Scores.XPGained);
        mResourcesModel.SetCash(Scores.OldCash, TaldavexSingleton.Context.CurrentUser.Get().Cash.Value);
        mOnAnimationCompleted();
    }

    public void ShowBottomButtons()
    {
        mScoreScreenModel.ShowContinueButtons();

        // With no wheel to spin, the main playlist is faded back to full volume (1.0).
        if (mWheelModel == null)
        {
            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1.0f, 0.3f);
        }
    }

    /// <summary>
    /// Show the fortune wheel on top of score screen
    /// </summary>
    public void ShowFortuneWheel()
    {
        System.Action onFortuneWheelEnded = () => {};

        // With the Respin cheat on, each time the wheel closes a fresh model is built and the
        // wheel reopens, so it keeps reappearing as long as the cheat stays on.
        if (CheatMenu.ToggleVal("Respin") && FTUEUtils.FTUEData.TacticalBoosterLearned.Get())
        {
            onFortuneWheelEnded = () =>
            {
                mWheelModel = new FortuneWheelModel(true, mHoSceneController);
                ShowFortuneWheel();
            };
        }

        if (mWheelModel != null)
        {
            GUIManager.ShowUI<FortuneWheelView>(mWheelModel, onFortuneWheelEnded, true, null, false)
                .Done();
        }
    }

    public void OnQuitScoreScreen()
    {
        mQuitScoreScreen();
    }

    /// <summary>
    /// Loads HO1 with the same helpers as if coming from the casefile
    /// </summary>
    public void Replay()
    {   
        // A scene already at 5 stars uses the master energy cost; any lower level uses the normal
        // cost.
        int energyCost = Scores.NewHoStarLevel == TotalStarsInHO ? SwrveConfig.Get<EconomyConfig>().HoMasterEnergyCost : SwrveConfig.Get<EconomyConfig>().HoEnergyCost;
        // The helper reward is paid only if the player can afford the replay and is logged into
        // Facebook. Paying it also requires that cash has been taught and that the helper is a
        // real player.
        if (TaldavexSingleton.Context.CurrentUser.Get().Energy.Value >= energyCost && SocialController.IsLoggedIn(SocialNetwork.Facebook))
        {
            Helper helper = HelperHolder.HelperData;
            if (FTUEUtils.FTUEData.ResourceCashLearned.Get() && helper != null && helper.IsPlayer)
            {
                GiveHelperReward(FacebookUtil.HashFacebookID(helper.UserDetail.UserId));
                mHoSceneController.SceneView.PlayHelperRewardAnim();
            }
        }

        IList<TaskData> tasks = new List<TaskData>()
        {
            NavigationController.CurrentTaskData
        };

        // The resources bar supplies the icon positions for the fly-out animation and removes the
        // cost visually. This requires the resources model and view that OnHideGUI creates outside
        // tournaments.
        LaunchTaskUtil launchTaskUtil = new LaunchTaskUtil(
            mResourcesView.GetResourceIconPosition,
            mResourcesModel.FakeRemoveUserResource);
        
        launchTaskUtil.StartHo(() =>
        {
            mView.CloseGui();
            // Runs as the hidden-object scene starts: it closes the score view and applies -1 to
            // the input blocker's value.
            InputBlockerMask.AddBlockValue(-1);
        }, tasks, 0, Scores.NewHoStarLevel == TotalStarsInHO, () => MarketController.OpenMarket(ResourceType.Energy, OpenInviteFriendsIfNeeded, this));
    }

    /// <summary>
    /// give the helper reward game code
    /// additionnal behavior like particles or animation are under
    /// </summary>
    public static void GiveHelperReward(string targetUserId)
    {
        // Sends a "HelperGift" notification for the hashed helper ID, then credits the configured
        // cash amount and logs the new total.
        GameContext context = TaldavexSingleton.Context;
        context.Notify("HelperGift","FromSwrve", targetUserId)
                .Done(context);

        int cashGain = SwrveConfig.Get<SocialConfig>().CashGain_SendHelperGift;
        ResourcesHelper.GiveResource(ResourceType.Cash, cashGain, false);
        ((Taldavex.Logger.Logger)TaldavexSingleton.Context.Logger).Debug("HelperUsed cash gain: " + cashGain + " NewTotal = " + TaldavexSingleton.Context.CurrentUser.Get().Cash.Value);
        
        FenteRaAnalytics.LogEvent("Social.RewardFriend");
    }

    public void Reward()
    {
        // Only animates the configured helper-gift cash amount into the cash icon and returns to
        // the case when the animation ends; no cash is granted here.
        InventoryItemBeenUsed(ResourceType.Cash, SwrveConfig.Get<SocialConfig>().CashGain_SendHelperGift, mScoreScreenModel.BackToCase);
        mHoSceneController.SceneView.PlayHelperRewardAnim();
    }

    public void OpenInviteFriendsIfNeeded()
    {
        if (TaldavexSingleton.Context.CurrentUser.Get().Energy.Value < EnergyLowThresold && SocialController.IsLoggedIn(SocialNetwork.Facebook))
        {
            FriendAppInviteModel.OpenAppInvitePopup();
        }
    }

    /// <summary>
    /// Like inventory item been used without resource impact. Will add given energy, and translate to visual target
    /// </summary>
    public void InventoryItemBeenUsed(ResourceType resourceType, int energyGain, System.Action onAnimEnd = null, System.Action onAnimTick = null, RectTransform startTransform = null)
    {
        // The animation starts at the sender of the current UI event, so without an event nothing
        // happens.
        UIEvent currentEvent = UIEventManager.CurrentEvent;
        if (currentEvent == null) return;

        Vector3 resourceTarget = mResourcesView.GetResourceIconPosition(resourceType);

        ResourceTranslationFXGenerator.LaunchAnimationSequence(resourceType, energyGain, currentEvent.Sender.transform.position, resourceTarget, onAnimEnd, true, null, onAnimTick, null, startTransform);
    }
}
