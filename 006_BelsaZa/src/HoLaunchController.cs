/*
 * Drives the HO launch screen. Awake publishes the instance, Start saves and preloads the market,
 * and LoadUI shows the helper, booster, resource and leaderboard views into their docks, waiting
 * on all four inside the loading promise chain. The launch buttons turn on only after that chain
 * has succeeded and the helper model has raised ReadyEvent, whichever happens last. Connecting to
 * Facebook from the invite popup arms ReloadScene, which queues UnloadUI so the next LoadUI chain
 * closes the current views before waiting on new ones. Launching spends energy, at a higher tier
 * once the scene's stars are maxed, and tutorials play after loading ends.
 */
using BelsaZa;
using CoreEngine.Social;
using Taldavex.Promise;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HoLaunchController : MonoBehaviour, IResourceTranslationController, ITutorialSceneController
{
    private static HoLaunchController mInstance;
    /// <summary>
    /// Runs as the first step of every LoadUI chain. ReloadScene adds UnloadUI here, and UnloadUI
    /// removes itself, so the teardown happens once per reload.
    /// </summary>
    private Action mOnFacebookReset = () => { };
    private const string RandomPickTutorialExplanation = "TUTORIAL_RANDOMPICK";
    /// <summary>
    /// When a scene's TotalStars reaches this value, LoadNextScene charges the master energy cost
    /// instead of the normal one.
    /// </summary>
    public const float MaxStarCount = 5;
    /// <summary>
    /// FetchHelpers pads the helper list to at least this many entries, using null where no real
    /// helper exists.
    /// </summary>
    private const int MinHelperCount = 5;

    [SerializeField]
    GameObject mHelpersDock;
    [SerializeField]
    GameObject mBoosterDock;
    [SerializeField]
    GameObject mHaloMaskDock;
    [SerializeField]
    GameObject mLeaderboardDock;
    [SerializeField]
    GameObject mResourcesDock;

    [SerializeField]
    BelsaZa.HoLaunchGUIView mLaunchView;

    GUIBaseView mLeaderboardWaitingView;
    BoosterSelectionView mBoosterSelectionView;
    HelperSelectionView mHelperSelectionView;
    HelperSelectionModel mHelperModel;

    ResourcesView mResourcesView;
    ILeaderboardView mLeaderboardView;

    /// <summary>
    /// Both of these flags must be true before ActivateLaunchButtons enables the buttons. They are
    /// set by different asynchronous paths.
    /// </summary>
    bool mIsHelperReady;
    bool mIsControllerReady;

    /// <summary>
    /// Stops ShowInviteFriend from opening a second invite popup while one is still open.
    /// </summary>
    bool mIsFacebookPopupOpened;

    /// <summary>
    /// Set by FetchHelpers only when a random invitable friend name is found.
    /// </summary>
    Helper mInvitableFriend;
    #region Properties

    public static HoLaunchController Instance { get { return mInstance; } }

    public GameObject TutorialBoxContainer
    {
        get
        {
            return TutorialContainer.GameObject;
        }
    }
    public GameObject HaloMaskDock
    {
        get
        {
            return mHaloMaskDock;
        }
    }
    public BelsaZa.HoLaunchGUIView LaunchView
    {
        get { return mLaunchView; }
    }
    public BelsaZa.BoosterSelectionView BoosterSelectionView
    {
        get { return mBoosterSelectionView; }
    }
    public BelsaZa.ResourcesView ResourcesView
    {
        get
        {
            return mResourcesView;
        }
    }

    /// <summary>
    /// Reads and writes through the static Instance, so it only works while a controller exists,
    /// between Awake and OnDestroy.
    /// </summary>
    public static Helper InvitableFriend
    {
        get { return Instance.mInvitableFriend; }
        set { Instance.mInvitableFriend = value; }
    }
    #endregion Properties
    #region Unity
    private void Awake()
    {
        HoLaunchController.mInstance = this;
    }

    /// <summary>
    /// The HideLoadEvent handler removes itself the first time it runs, so that event triggers it
    /// at most once.
    /// </summary>
    public void Start()
    {
        if (FTUEUtils.IsFtueCompleted)
        {
            var currentTaskContext = CaseFlowContext.Current.LaunchTask;
            if(currentTaskContext != null)
                currentTaskContext.CancelPayload();

            TaldavexSingleton.Context.Save(false);
        }

        MarketController.StartPreloadMarket();

        LoadUI();

        LoadingController.HideLoadEvent += PlayTutorialAfterLoading;
    }

    /// <summary>
    /// Replaces OnUserResetCanceled with a no-op, which drops any ReloadScene subscription that is
    /// still pending.
    /// </summary>
    public void OnDestroy()
    {
        if (TaldavexSingleton.Context != null)
        {
            TaldavexSingleton.Context.OnUserResetCanceled = () => { };
        }
        mInstance = null;
    }

    /// <summary>
    /// The view event handlers added here are removed in UnloadUI, so a reload does not subscribe
    /// them twice.
    /// </summary>
    private void LoadUI()
    {
        LoadingController.BeginLoadEvent -= LoadUI;
        this.mLaunchView.BackClickedEvent += CloseScene;
        this.mLaunchView.LaunchClickedEvent += LaunchHo;

        mHelperModel = new HelperSelectionModel(FetchHelpers(), NavigationController.CurrentTaskData.TaskSide, ShowInviteFriend);
        mHelperModel.ReadyEvent += OnHelperReady;
        

        BoosterSelectionModel boosterModel = new BoosterSelectionModel(this, FTUEUtils.FTUEData.StrategicBoosterLearned.Get());
        List<ResourceType> resourcesToBeLearned = FTUEUtils.FTUEData.ResourceToBeLearned;
        // Energy, Experience and Star are appended only when absent, so each appears once in the
        // list given to ResourcesModel.
        if (!resourcesToBeLearned.Contains(ResourceType.Energy))
        {
            resourcesToBeLearned.Add(ResourceType.Energy);
        }
        if (!resourcesToBeLearned.Contains(ResourceType.Experience))
        {
            resourcesToBeLearned.Add(ResourceType.Experience);
        }
        if (!resourcesToBeLearned.Contains(ResourceType.Star))
        {
            resourcesToBeLearned.Add(ResourceType.Star);
        }
        List<ResourceType> resourcesToDisplay = new List<ResourceType>();
        resourcesToDisplay.Add(ResourceType.Experience);
        resourcesToDisplay.Add(ResourceType.Energy);
        ResourcesModel resourcesModel = new ResourcesModel(OnResourceClicked, resourcesToBeLearned, resourcesToDisplay, true);

        List<IPromise> promiseList = new List<IPromise>();
        // ThenAsync makes this promise resolve only after PopulateHelpers completes, not as soon
        // as the view is shown.
        promiseList.Add(GUIManager.ShowUI<HelperSelectionView>(mHelperModel, () => { }, false, mHelpersDock, true).ThenAsync(
            (helperView) =>
            {
                this.mHelperSelectionView = helperView;
                return this.mHelperSelectionView.PopulateHelpers();
            }
        ));
        promiseList.Add(GUIManager.ShowUI<BoosterSelectionView>(boosterModel, () => { }, false, mBoosterDock, true).Then(
            (boosterView) => { return mBoosterSelectionView = boosterView; }
        ));
        promiseList.Add(GUIManager.ShowUI<ResourcesView>(resourcesModel, () => { }, false, mResourcesDock, true).Then(
            (resourceView) => { return mResourcesView = resourceView; }
        ));
        // Depending on the connection and rank data, this resolves to the not-connected view, the
        // leader view or the follower view.
        promiseList.Add(ShowLeaderboard().Then((leaderboardView) => { return mLeaderboardView = leaderboardView; }));


        // Catch sits before Finally, so a failure in any view is logged and OnUILoaded still runs.
        // In that case mIsControllerReady stays false and the launch buttons remain disabled.
        LoadingController.BeginPromise().
            Then(mOnFacebookReset).
            ThenAsync(() => { return Deferred<object>.When(promiseList.ToArray()); }).
            Then(() => { mIsControllerReady = true; }).
            Catch(Debug.LogException).
            Finally(OnUILoaded).
            Then(() =>
            {
                LoadingController.End();
                if (!SplashscreenController.HasFadeOut)
                {
                    SplashscreenController.FadeOut();
                }
            }).
            Done();
    }

    private void OnUILoaded()
    {
        ActivateLaunchButtons();

        PlayTutorialAfterLoading();
    }

    private void OnFacebookPopupClosed()
    {
        mIsFacebookPopupOpened = false;
    }

    /// <summary>
    /// ReloadScene is armed only if the user ends up logged in to Facebook; closing the popup
    /// without logging in just clears the popup flag.
    /// </summary>
    private void OnFacebookConnexion(SocialResult result)
    {
        OnFacebookPopupClosed();

        if (SocialController.IsLoggedIn(SocialNetwork.Facebook))
        {
            TaldavexSingleton.Context.OnUserResetCanceled += ReloadScene;
        }
    }

    /// <summary>
    /// UnloadUI becomes the first step of the new loading chain, closing the views the fields hold
    /// at that moment.
    /// </summary>
    private void ReloadScene()
    {
        TaldavexSingleton.Context.OnUserResetCanceled -= ReloadScene;
        mOnFacebookReset += UnloadUI;

        LoadUI();
    }

    private void UnloadUI()
    {
        mOnFacebookReset -= UnloadUI;
        this.mLaunchView.BackClickedEvent -= CloseScene;
        this.mLaunchView.LaunchClickedEvent -= LaunchHo;

        mHelperModel.ReadyEvent -= OnHelperReady;

        mHelperSelectionView.CloseGui();
        mBoosterSelectionView.CloseGui();
        mResourcesView.CloseGui();
        (this.mLeaderboardView as GUIBaseView).CloseGui();
        mLaunchView.ActivateShare();
    }

    /// <summary>
    /// Only Energy and Cash open the market; clicks on other resource types are ignored.
    /// </summary>
    private void OnResourceClicked(ResourceType type)
    {
        if (type == ResourceType.Energy || type == ResourceType.Cash)
        {
            OpenMarketOnResource(type);
        }
    }

    private void OpenMarketOnResource(ResourceType type)
    {
        MarketController.OpenMarket(type, () => { }, this);
    }

    /// <summary>
    /// With no current UI event this returns without animating and without calling onAnimEnd.
    /// Otherwise the effect flies from the event sender's position to the resource's HUD icon.
    /// </summary>
    public void InventoryItemBeenUsed(ResourceType resourceType, int energyGain, Action onAnimEnd, Action onAnimTick, RectTransform startTransform = null)
    {
        UIEvent currentEvent = UIEventManager.CurrentEvent;
        if (currentEvent == null)
            return;

        Vector3 figureninPos = mResourcesView.GetResourceIconPosition(resourceType);
        ResourceTranslationFXGenerator.LaunchAnimationSequence(resourceType, energyGain, currentEvent.Sender.transform.position, figureninPos, onAnimEnd, true, null, onAnimTick, null, startTransform);
    }
    #region Button Callbacks

    /// <summary>
    /// The buttons are disabled first. If no NavigationController exists the method returns and
    /// leaves them disabled.
    /// </summary>
    public void CloseScene()
    {
        mLaunchView.SetButtonsActive(false);
        if (!NavigationController.HasInstance)
            return;
        GameData.Instance.ResetDelayedTask();

        NavigationController.Reset();
        // A launch that came from an HO deep link clears that link and returns to the world map;
        // any other launch returns to the current case's scene.
        if (DeepLinkData.TargetType == DeepLinkData.TargetTypeEnum.HO)
        {
            DeepLinkData.Clear(false);

            NavigationController.LoadScene(Scenes.WorldMap);
        }
        else
        {
            NavigationController.LoadScene(Scenes.CaseScene, new string[] { DexterUtils.CaseUtils.GetBundleNameForCase(NavigationController.CurrentCase) });
        }
    }

    public void LaunchHo()
    {
        BoosterData.LogEvent(CaseFlowContext.Current.Name, CaseFlowContext.Current.HoType.ToString());

        mLaunchView.SetButtonsActive(false);

        // Assume that it's working since all UI popins have been checked before
        MarketController.DestroyMarkets();

        LoadNextScene();
    }
    #endregion Button Callbacks

    /// <summary>
    /// HelperHolder is set before the NavigationController check, so the selected helper is
    /// recorded even if nothing is charged.
    /// </summary>
    private void LoadNextScene()
    {
        HelperHolder.NewInstance(mHelperModel.SelectedHelper);

        if (!NavigationController.HasInstance)
            return;

        // For example, TotalStars of 5 gives 5 >= 5, so HoMasterEnergyCost is charged; a total of
        // 4 charges HoEnergyCost.
        bool isHOStar = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(NavigationController.CurrentTaskData.TaskName).TotalStars.Get() >= MaxStarCount;
        int energyCost = isHOStar ? SwrveConfig.Get<EconomyConfig>().HoMasterEnergyCost : SwrveConfig.Get<EconomyConfig>().HoEnergyCost;

        ResourcesHelper.SpendResource(ResourceType.Energy, "PlayHO", energyCost, sendAnalytics: true);
    }

    #endregion Unity
    private void ActivateLaunchButtons()
    {
        if (mIsControllerReady && mIsHelperReady && mLaunchView != null)
        {
            mLaunchView.SetButtonsActive(true);
        }
    }

    private void OnHelperReady()
    {
        mIsHelperReady = true;
        ActivateLaunchButtons();
    }
    #region Tutorials

    private void PlayTutorialAfterLoading()
    {
        LoadingController.HideLoadEvent -= PlayTutorialAfterLoading;

        TutorialPlayer.PlayTutorials(NavigationController.CurrentTaskData, this);

        // The random-pick booster tutorial plays only in the HiddenObject game type, after the
        // tactical booster is learned and while the random-pick booster is not.
        if (HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.HiddenObject && FTUEUtils.FTUEData.TacticalBoosterLearned.Get() && !FTUEUtils.FTUEData.RandomPickBoosterLearned.Get())
        {
            PlayRandomPickBoosterTutorial();
        }
    }
    #endregion Tutorials
    #region Friends Helper
    /// <summary>
    /// Returns an empty string when there are no invitable friends or an invite was already sent
    /// today. Otherwise Random.Range with an int maximum excludes that maximum, so any index from 0
    /// to Count-1 can be picked.
    /// </summary>
    private static string GetRandomInvitableFriendName()
    {
        Dictionary<string, UserDetail> friends = SocialController.GetInvitableFriends(SocialNetwork.Facebook);

        if (friends == null || friends.Count == 0 || FriendAppInviteModel.HasAlreadyInvitedToday())
            return string.Empty;

        List<UserDetail> friendList = new List<UserDetail>();
        friendList.AddRange(friends.Values);

        int random = UnityEngine.Random.Range(0, friendList.Count);

        return friendList[random].FirstName + " " + friendList[random].LastName;
    }

    /// <summary>
    /// Example: with 2 fetched friends, missingCount is 3. Up to three ids without data are added,
    /// but only those with Game Center or Facebook details, and the scan stops at a null id. Any
    /// shortfall is then filled with nulls, so the list always has at least 5 entries.
    /// </summary>
    private static List<Helper> FetchHelpers()
    {
        List<Helper> helpers = TaldavexSingleton.Context.GetFriends(
            (userId, userDetail, friendData) => { return new Helper(userId, userDetail, friendData); },
            new Helper.HelperComparer()
        );

        // Find some generic ids for users that don't have api data
        if (helpers.Count < MinHelperCount)
        {
            int missingCount = MinHelperCount - helpers.Count;
            var idsWithoutData = TaldavexSingleton.Context.FriendProvider.mIdsWithoutData;
            for (var userEnumerator = idsWithoutData.GetEnumerator(); missingCount > 0 && userEnumerator.MoveNext(); )
            {
                var userId = userEnumerator.Current;
                if (userId == null)
                    break;
                bool isGameCenterData = TaldavexSingleton.Context.IsGameCenter && TaldavexSingleton.Context.GameCenterUserDetails.ContainsKey(userId);
                bool isFacebookData = TaldavexSingleton.Context.IsFacebook && TaldavexSingleton.Context.FacebookUserDetails.ContainsKey(userId);
                if (!isGameCenterData && !isFacebookData) // Dont use any ids for non gc and non fb users
                    continue;

                Helper helper = new Helper(userId);
                helpers.Add(helper);
                --missingCount;
            }
            for (; missingCount > 0; --missingCount)
            {
                helpers.Add(null);
            }
        }

        string inviteFriendName = GetRandomInvitableFriendName();
        if (!string.IsNullOrEmpty(inviteFriendName))
        {
            Instance.mInvitableFriend = new Helper(inviteFriendName);
            Instance.mInvitableFriend.IsGeneric = false;

            // Only the first 4 entries are scanned, and the friend goes before the first entry
            // that is null or still on cooldown. For example, with two available helpers followed
            // by a null, the index is 2.
            int indexLastCooldownHelper = FindLastCooldownHelperIndex(helpers, 4);
            helpers.Insert(indexLastCooldownHelper, Instance.mInvitableFriend);
        }

        return helpers;
    }

    /// <summary>
    /// Counts the leading entries that are non-null with CooldownEndTime at or before the current
    /// time, stopping at indexMax. The default of -1 means the whole list.
    /// </summary>
    private static int FindLastCooldownHelperIndex(List<Helper> helpers, int indexMax = -1)
    {
        if (indexMax == -1)
            indexMax = helpers.Count;

        int i = 0;
        for (; i < indexMax && helpers[i] != null && helpers[i].CooldownEndTime <= TaldavexSingleton.CurrentTime; ++i)
        { }
        return i;
    }

    /// <summary>
    /// A rank of 0 means the entry has no rank. If the user's score is at least the near score, the
    /// user is ranked 1 and a ranked other entry 2. Otherwise whichever rank is missing is derived
    /// from the other: user rank 7 gives other 6, and other rank 3 gives user 4.
    /// </summary>
    private static void SetUsersRank(BelsaZa.LeaderboardEntry userEntry, BelsaZa.LeaderboardEntry otherEntry, Taldavex.Requests.Social.Leaderboard.GetNearResponse targetToBeatData)
    {
        if (targetToBeatData.Score >= targetToBeatData.NearScore)
        {
            userEntry.Rank = 1;

            if (otherEntry.Rank != 0)
            {
                otherEntry.Rank = 2;
            }
        }
        else
        {
            if (userEntry.Rank == 0)
            {
                userEntry.Rank = otherEntry.Rank + 1;
            }
            else
            {
                otherEntry.Rank = userEntry.Rank - 1;
            }
        }
    }
    #endregion Friends Helper
    #region Leaderboard
    private IPromise<ILeaderboardView> ShowLeaderboard()
    {
        // Without Facebook or Game Center the not-connected view is shown without the invite
        // option.
        if (!TaldavexSingleton.Context.IsFacebook && !TaldavexSingleton.Context.IsGameCenter)
        {
            return ShowNotConnectedView(false);
        }

        LeaderboardEntry userEntry = null;

        BaseHiddenObjectSceneData hoData = NavigationController.CurrentTaskData as BaseHiddenObjectSceneData;
        if (hoData == null)
            return Deferred<ILeaderboardView>.Failure(new Exception("Task [" + NavigationController.CurrentTaskData.TaskName + "] should be of type [BaseHiddenObjectSceneData]."));

        string hoName = hoData.TaskName.ToLower();

        Leaderboard_Model model = new Leaderboard_Model(this);
        // A waiting view fills the dock until the rank data is resolved, and
        // ShowLeaderboard(userEntry, otherEntry) closes it.
        return GUIManager.ShowUI<Leaderboard_WaitingView>(model, () => { }, false, mLeaderboardDock, true).
            ThenAsync(
            (leaderboardWaitingView) =>
            {
                mLeaderboardWaitingView = leaderboardWaitingView;

                LeaderboardEntry followerEntry;

                Taldavex.Requests.Social.Leaderboard.GetNearResponse targetToBeatData;
                if (Leaderboard_Highscore.NearRanksDic.TryGetValue(hoName, out targetToBeatData))
                {
                    // Ranks in the response start at 0, so 1 is added to each for display.
                    userEntry = new LeaderboardEntry(TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get(), targetToBeatData.Rank + 1, targetToBeatData.Score); // Index>0 start at 1
                    followerEntry = new LeaderboardEntry(targetToBeatData.NearId, targetToBeatData.NearRank + 1, targetToBeatData.NearScore); // Index>0 start at 1

                    //Si le joueur est le 1er on doit rechercher son prochain tout de suite
                    if (String.IsNullOrEmpty(followerEntry.FacebookName))
                    {
                        if (followerEntry.Rank != 0)
                        {
                            // When the near entry has no name, the ranks are rebuilt from the
                            // locally held scene leaderboard, and both entries are reset before
                            // being filled from it.
                            Leaderboard_Highscore.LeaderboardData leaderboardData = HiddenObjectSceneController.LeaderboardData;

                            // Take file leaderboard as reference, and locate the user and its follower
                            leaderboardData.CurrentRank = findPlayerRealRank(leaderboardData, userEntry.FacebookName);
                            int targetInLeaderboard = findTargetInLeaderboard(leaderboardData, userEntry.FacebookName);
                            followerEntry = new LeaderboardEntry(string.Empty);
                            userEntry = new LeaderboardEntry(TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get());

                            //Si le joueur est existant
                            if(leaderboardData.CurrentRank != 0)
                            {
                                 //Cete condition intervient quand il y a plus de scores que le nombre affichable
                                if (leaderboardData.CurrentRank <= leaderboardData.LeaderboardEntryArray.Length)
                                {
                                    // The score is taken only when the rank falls inside the
                                    // array, read at index rank-1.
                                    userEntry = new LeaderboardEntry(TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get(), leaderboardData.CurrentRank,leaderboardData.LeaderboardEntryArray[leaderboardData.CurrentRank - 1].Score);
                                }
                                //Si il est le 1, on peut afficher le suivant
                                if (targetInLeaderboard != 0)
                                {
                                    var entry = leaderboardData.LeaderboardEntryArray[targetInLeaderboard - 1]; // target son la -1
                                    followerEntry = new LeaderboardEntry(entry.UserID, entry.Rank, entry.Score);
                                }
                            }
                        }
                    }
                }
                else
                {
                    userEntry = new LeaderboardEntry(TaldavexSingleton.Context.CurrentSettings.Get().CurrentUserId.Get());
                    followerEntry = new LeaderboardEntry(string.Empty);
                }

                // This adjusts the ranks on every path, including when no near-rank data was
                // found.
                SetUsersRank(userEntry, followerEntry, targetToBeatData);

                return ShowLeaderboard(userEntry, followerEntry);
            });
    }

    //Find the target's position on the HO Leaderboard
    int findTargetInLeaderboard(Leaderboard_Highscore.LeaderboardData leaderboardData, string userName)
    {
        //Si le joueur n'est pas dans le leaderboard
        if (leaderboardData.CurrentRank == 0)
            return 0;

        // At rank 1 the target is the entry below, at rank 2, as long as one exists; otherwise it
        // is the entry above. Rank 5 gives 4, and rank 1 with a single entry gives 0, meaning no
        // target.
        if (leaderboardData.CurrentRank == 1 && leaderboardData.LeaderboardEntryArray.Length >= 2)
            return 2;

        return (int)leaderboardData.CurrentRank - 1;
    }

    //Find the user in the active leaderboard
    int findPlayerRealRank(Leaderboard_Highscore.LeaderboardData leaderboardData, string userName)
    {
        //Si le leaderboard est vide
        if (leaderboardData.LeaderboardEntryArray.Length == 0)
            return 0;

        // The scan starts at min(CurrentRank-1, Length-1) and moves toward index 0, comparing
        // names. For example, CurrentRank 10 with 8 entries starts at index 7, and a match at
        // index 2 returns rank 3. A CurrentRank of 0 starts at -1, so the scan is skipped and
        // Length+1 is returned.
        int i = Math.Min((int)leaderboardData.CurrentRank - 1, leaderboardData.LeaderboardEntryArray.Length - 1);

        //On regarde à partir du score du joueur vers le haut
        while (i >= 0 && !leaderboardData.LeaderboardEntryArray[i].FacebookName.Equals(userName))
            i--;

        //Si on a trouvé
        if (i != -1)
            return i + 1;

        //Sinon on retourne la dernière place
        return leaderboardData.LeaderboardEntryArray.Length + 1;
    }

    /// <summary>
    /// The waiting view is closed before any branch is taken. An empty user id means not connected,
    /// rank 1 means leader, and any other rank needs a non-empty other entry or the promise fails.
    /// </summary>
    private IPromise<ILeaderboardView> ShowLeaderboard(BelsaZa.LeaderboardEntry userEntry, BelsaZa.LeaderboardEntry otherEntry)
    {
        if (this.mLeaderboardWaitingView != null)
        {
            this.mLeaderboardWaitingView.CloseGui();
        }
        if (String.IsNullOrEmpty(userEntry.UserID))
        {
            return ShowNotConnectedView(false);
        }
        else if (userEntry.Rank == 1)
        {
            return ShowLeaderView(userEntry, otherEntry);
        }
        else if (!String.IsNullOrEmpty(otherEntry.UserID))
        {
            return ShowFollowerView(userEntry, otherEntry);
        }
        else
        {
            return Deferred<ILeaderboardView>.Failure(new Exception("Error in leaderboard. User is not first but preceding entry is null."));
        }
    }

    /// <summary>
    /// When a ranked follower exists, the follower view is reused with the entries swapped and the
    /// player marked first. Otherwise the leader view is shown alone.
    /// </summary>
    private IPromise<ILeaderboardView> ShowLeaderView(BelsaZa.LeaderboardEntry userEntry, BelsaZa.LeaderboardEntry followerEntry)
    {
        if (followerEntry.Rank != 0)
        {
            Leaderboard_Model model = new Leaderboard_Model(followerEntry, userEntry, this);
            return
                GUIManager.ShowUI<Leaderboard_ConnectedFollowerView>(model, () => { }, false, mLeaderboardDock, true).
                ThenAsync(
                (leaderboardView) =>
                {
                    leaderboardView.SetPlayerFirst();
                    return Deferred<ILeaderboardView>.Success(leaderboardView);
                });
        }
        else
        {
            Leaderboard_Model model = new Leaderboard_Model(userEntry, followerEntry, this);
            return
                 GUIManager.ShowUI<Leaderboard_ConnectedLeaderView>(model, () => { }, false, mLeaderboardDock, true).
                 ThenAsync(Deferred<ILeaderboardView>.Success);
        }
    }

    private IPromise<ILeaderboardView> ShowFollowerView(BelsaZa.LeaderboardEntry userEntry, BelsaZa.LeaderboardEntry followerEntry)
    {
        Leaderboard_Model model = new Leaderboard_Model(userEntry, followerEntry, this);
        return
            GUIManager.ShowUI<Leaderboard_ConnectedFollowerView>(model, () => { }, false, mLeaderboardDock, true).
            ThenAsync(Deferred<ILeaderboardView>.Success);
    }

    /// <summary>
    /// Both calls shown here pass false, so the default of true is never used.
    /// </summary>
    private IPromise<ILeaderboardView> ShowNotConnectedView(bool needInvite = true)
    {
        Leaderboard_Model model = new Leaderboard_Model(this);
        return
            BelsaZa.GUIManager.ShowUI<Leaderboard_NotConnectedView>(model, () => { }, false, mLeaderboardDock, true).
                ThenAsync(
                (leaderboardView) =>
                {
                    leaderboardView.Init(needInvite, FTUEUtils.FTUEData.ResourceCashLearned.Get());
                    return Deferred<ILeaderboardView>.Success(leaderboardView);
                });
    }
    #endregion Leaberboard
    #region Tutorial
    private void PlayRandomPickBoosterTutorial()
    {
        TutorialData data = new TutorialData(RandomPickTutorialExplanation, Tutorial.Type.StrategicBoosters);
        List<TutorialData> list = new List<TutorialData>();
        list.Add(data);

        TutorialPlayer.PlayTutorials(list, this, () => { });
    }
    #endregion Tutorial
    #region ControllerInterface
    /// <summary>
    /// The popup flag is cleared by both the close callback and the connection callback.
    /// </summary>
    public void ShowInviteFriend()
    {
        if (!mIsFacebookPopupOpened)
        {
            mIsFacebookPopupOpened = true;
            DexterUtils.GUILoaderUtils.LoadInviteFriend(OnFacebookPopupClosed, OnFacebookConnexion, false);
        }
    }

    public void PlayTutorialAnimationOnBooster()
    {
        mBoosterSelectionView.StartTutorialHighlight();
    }
    public void StopTutorialAnimationOnBooster()
    {
        mBoosterSelectionView.StopTutorialHighlight();
    }

    public void PlayTutorialAnimationOnHelper()
    {
        mHelperSelectionView.StartTutorialHighlight();
    }

    /// <summary>
    /// With fake set, nothing is granted and each animation tick sets the HUD cash counter's target
    /// to the user's current amount of the type plus the quantity. Without a current UI event
    /// nothing happens and onAnimComplete is not called.
    /// </summary>
    public void GiveResource(ResourceType type, int quantity, Action onAnimComplete, bool fake = false)
    {
        UIEvent currentEvent = UIEventManager.CurrentEvent;
        if (currentEvent == null)
            return;

        Vector3 figureninPos = mResourcesView.GetResourceIconPosition(type);
        Action<ResourceType, int> onTickMethod = (res, qty) => { };
        if (!fake)
        {
            ResourcesHelper.GiveResource(type, quantity);
        }
        else
        {
            onTickMethod = OnResourceTranslationTick;
        }

        // A null completion callback is replaced with a no-op.
        ResourceTranslationFXGenerator.LaunchAnimationSequence(type, quantity, currentEvent.Sender.transform.position, figureninPos, onAnimComplete ?? (() => { }), true, onTickMethod);
    }

    void OnResourceTranslationTick(ResourceType type, int quantity)
    {
        ResourcesView.mHUD.Cash.SetTargetValue(ResourcesHelper.GetUserResourceOfType(type).Get() + quantity);
    }

    public Vector3 GetResourcePosition(ResourceType resourceType)
    {
        return mResourcesView.GetResourceIconPosition(resourceType);
    }

    #endregion ControllerInterface
}
