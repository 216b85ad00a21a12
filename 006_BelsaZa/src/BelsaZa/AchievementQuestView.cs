/*
 * Shows the achievement families in a pooled scroll list, runs the claim flow for one entry at a
 * time, and grants a one-off retroactive reward when the view is built. InitView sizes the pooled
 * scroll from the presenter's groups. The scroll then calls InitItem and ResetItem, which keep
 * mCreatedEntry matched to the rows currently bound and pick the first claimable row as the scroll
 * target. A claim moves through OnClaimPress, StartClaimAnimation (resources are granted here,
 * before any animation), OnGiftAnimationEnd, OnClaimAnimationEnd, the BadgeAnimLoop coroutine and
 * OnBadgeCompleteAnimationEnd. mCurrentEntry is non-null for the whole of that chain and blocks a
 * second claim.
 */
namespace BelsaZa
{
    using System.Collections;
    using System.Collections.Generic;
    using CoreEngine;
    using CoreEngine.Social;
    using DarkTonic.MasterAudio;
    using DexterUtils;
    using Facebook.Unity;
    using Taldavex.Logger;
    using SaveData;
    using UnityEngine;
    using UnityEngine.UI;

    [MockModel(typeof(MockAchievementQuestModel))]
    [GUI(typeof(AchievementQuestPresenter))]
    public class AchievementQuestView : GUIBaseView, IAchievementQuestView
    {
        /// <summary>
        /// Key into FortuneWheelImageMapping for the retroactive gift icon; the cash icon is used
        /// whatever reward type the config names.
        /// </summary>
        private const string CashIconId = "Prize_Cash";
        private const int doubling = 2;
        /// <summary>
        /// Each family counts as three achievements in the title total, so seven families give a
        /// total of 21.
        /// </summary>
        private const int AchievementsPerFamily = 3;
        /// <summary>
        /// Multiplies every non-zero velocity that CenterOnIndex assigns to the pooled scroll.
        /// </summary>
        public const int ScrollFactor = 5;
        /// <summary>
        /// Lower bound on the remaining-distance velocity in CenterOnIndex before ScrollFactor is
        /// applied, so the slowest approach speed is 50 * 5 = 250 units per second.
        /// </summary>
        public const float ScrollMinimumMultiplier = 50.0f;
        /// <summary>
        /// Duration in seconds of the badge flight in BadgeAnimLoop.
        /// </summary>
        private const float mAnimDuration = 0.3f;

        // ================ [Achievements] ========================
        private Dictionary<AchievementsFamily.AchievementReward, Sprite> mRewardSpriteMapping = new Dictionary<AchievementsFamily.AchievementReward, Sprite>();
        [SerializeField]
        private AchievementGroupEntry mAchievementPrefab;
        [SerializeField]
        private PooledScrollList mPooledScroll;
        [SerializeField]
        private GameObject mPrefabDisabler;

        /// <summary>
        /// Rows currently bound by the pooled scroll, in bind order; InitItem adds, ResetItem
        /// removes, and Close, RefreshAchievement and CenterOnIndex iterate or index it.
        /// </summary>
        private List<AchievementGroupEntry> mCreatedEntry = new List<AchievementGroupEntry>();

        // ================ [From mighty Claim scene] ========================
        [SerializeField]
        private FireworkSelector mFireworks;

        [SerializeField]
        private Animator mPopupAnimator;
        /// <summary>
        /// Entry whose claim is animating; while it is non-null OnClaimPress ignores presses, and
        /// OnBadgeCompleteAnimationEnd clears it.
        /// </summary>
        private AchievementGroupEntry mCurrentEntry;
        /// <summary>
        /// First bound row that was claimable when bound; once set, InitItem does not replace it,
        /// and CenterOnIndex scrolls until it reaches this row.
        /// </summary>
        private AchievementGroupEntry mTargetToScroll;
        /// <summary>
        /// Set in InitView and read in OnOpenCompleted to decide whether to auto-scroll.
        /// </summary>
        private bool mHasToScroll;

        [ContextMenu("== Reward Icons ==")]
        [SerializeField]
        protected Image mRewardSprite;

        [SerializeField]
        protected Text mLabel;

        [SerializeField]
        protected Image mBadgeIcon;

        [SerializeField]
        protected Text mPopupTitle;

        /// <summary>
        /// Badge image on the claimed entry that the popup badge flies to; BadgeAnimLoop reads its
        /// position and size, then clears it.
        /// </summary>
        private Image mEntryBadge;

        /// <summary>
        /// Taken from the entry at claim time, then overwritten with the happy-hours-modified value
        /// in GrantPlayerResources, so the label shows the amount actually given.
        /// </summary>
        private int mRewardAmount;
        private AchievementsFamily.AchievementReward mRewardType;

        [SerializeField]
        private PopupFadeEffect mPopupFadeEffect;

        private AchievementQuestPresenter Presenter
        {
            get { return mPresenter as AchievementQuestPresenter; }
        }

        public bool IsFacebookConnected
        {
            get { return Presenter.IsFacebookConnected; }
        }

        public override void Awake()
        {
            base.Awake();
            // The sprite mapping is rebuilt here, before any entry can ask GetSpriteForReward for
            // an icon.
            SetupSpritePool();
            // The disabler object is switched off whenever the view wakes with it active.
            if (mPrefabDisabler.activeSelf)
            {
                mPrefabDisabler.SetActive(false);
            }
        }

        private void SetupSpritePool()
        {
            mRewardSpriteMapping = AchievementsFamily.BuildSpriteMapping();
        }

        /// <summary>
        /// Ignores the result object and checks FB.IsLoggedIn directly; on success the bound rows
        /// are only refreshed in place, not rebuilt.
        /// </summary>
        public void OnFacebookResult(SocialResult r)
        {
            TaldavexSingleton.Context.Logger.Silly("Entering FacebookLoginCallback");
            if (FB.IsLoggedIn)
            {
                OnEvent(UpdateEvent.RefreshAchievement);
            }
        }

        /// <summary>
        /// Returns null for a reward type with no mapped sprite; GrantPlayerResources assigns that
        /// null straight to the reward image.
        /// </summary>
        public Sprite GetSpriteForReward(AchievementsFamily.AchievementReward reward)
        {
            if (mRewardSpriteMapping.ContainsKey(reward))
            {
                return mRewardSpriteMapping[reward];
            }

            return null;
        }

        public void FacebookConnect()
        {
            // Login is attempted only on Full network status; any other status shows the
            // connection-failure popup, whose close callback does nothing.
            if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
            {
                InternetConnexionFailModel model = new InternetConnexionFailModel();

                GUIManager.ShowUI<InternetConnexionFailView>(model, delegate()
                {
                }).Done();
            }
            else
            {
                GUILoaderUtils.LoadFacebookConnect(null, OnFacebookResult);
            }
        }

        /// <summary>
        /// RefreshView tears down and rebuilds the list; RefreshAchievement only refreshes the rows
        /// already bound. Any other event value is ignored.
        /// </summary>
        public void OnEvent(UpdateEvent type)
        {
            if (type == UpdateEvent.RefreshView)
            {
                CleanupList();
                InitView();
            }
            else if (type == UpdateEvent.RefreshAchievement)
            {
                foreach (AchievementGroupEntry entry in mCreatedEntry)
                {
                    entry.Refresh();
                }
            }
        }

        private void CleanupList()
        {
            // Every bound row is handed back to the pool before the tracking list is cleared and
            // the pool is reset.
            foreach (AchievementGroupEntry entry in mCreatedEntry)
            {
                mPooledScroll.RemoveItem(entry.gameObject);
            }

            mCreatedEntry.Clear();
            mPooledScroll.ResetPool();
        }

        public void InitView()
        {
            // Computed before the pool is initialised so that OnOpenCompleted knows whether to
            // start CenterOnIndex.
            mHasToScroll = AchievementManager.ShouldAchievementBeenClaimed();

            // The pool is sized to one row per achievement group and builds rows through InitItem
            // and ResetItem.
            mPooledScroll.Initialize(Presenter.AchievementGroups.Count, mAchievementPrefab.GetComponent<LayoutElement>(), InitItem, ResetItem);

            UpdateCompletedCount();

            ShowRetroAchievementRewardIfNeeded();
        }

        private void UpdateCompletedCount()
        {
            string title = LocalizationManager.GetLocal("ACHIEVEMENT_QUEST_COMPLETED_COUNT");
            int completed = AchievementManager.Instance.CompletedLocalAchievementsCount;
            // string.Format receives the completed count as {0} and the total as {1}; with 5
            // completed and 7 families that is 5 and 21.
            int total = AchievementManager.Instance.GetAchievementFamilies().Count * AchievementsPerFamily;
            mPopupTitle.text = string.Format(title, completed, total);
        }

        private void ShowRetroAchievementRewardIfNeeded()
        {
            var user = TaldavexSingleton.Context.CurrentUser.Get();

            // Runs at most once per user: the claimed flag is set and saved before the popup
            // opens, so later InitView calls skip this block.
            if (!user.HasClaimedRetroAchievementRewards.Get() && user.UserHadAchievementCompleted.Get())
            {
                user.HasClaimedRetroAchievementRewards.Set(true);
                TaldavexSingleton.Context.Save();

                var config = SwrveConfig.Get<AchievementFamilyConfig>();
                // The reward type is a numeric config value cast to the enum, while the icon is
                // always the cash icon.
                AchievementsFamily.AchievementReward type = (AchievementsFamily.AchievementReward) config.retroactiveRewardType;
                var icon = SwrveConfig.Get<FortuneWheelImageMapping>().GetImage(CashIconId);
                var giftAmount = config.retroactiveRewardAmount;
                var model = new ComeBackGiftModel(true, icon.texture, giftAmount);

                // The gift is granted in the popup's close callback, using the configured amount
                // through GiveResources, without the happy-hours modifier.
                GUIManager.ShowUI<ComeBackGiftView>(model, () => { GiveResources(giftAmount, type); }).Done();
            }
        }

        /// <summary>
        /// Binds a pooled row to the group at the same index, tracks it, and records it as the
        /// scroll target if it is the first claimable row seen.
        /// </summary>
        private void InitItem(GameObject instance, int index)
        {
            var entry = instance.GetComponent<AchievementGroupEntry>();
            entry.Initialize(this, Presenter.AchievementGroups[index]);
            mCreatedEntry.Add(entry);

            if (mTargetToScroll == null && entry.IsAchievementReadyToClaim())
            {
                mTargetToScroll = entry;
            }
        }

        /// <summary>
        /// Called when the pool recycles a row, so that row stops receiving refreshes and is not
        /// collected for the closing fade.
        /// </summary>
        private void ResetItem(GameObject instance)
        {
            mCreatedEntry.Remove(instance.GetComponent<AchievementGroupEntry>());
        }

        public void Close()
        {
            // Stops any running badge flight or auto-scroll before the view starts closing.
            StopAllCoroutines();

            // Each bound row's SubPopupFade graphics are added to the popup fade, so the rows fade
            // out along with the popup; 200 is only the starting capacity.
            var graphics = new List<Graphic>(200);
            foreach (var entry in mCreatedEntry)
            {
                graphics.AddRange(entry.SubPopupFade.TargetGraphics);
            }

            mPopupFadeEffect.AddChildren(graphics.ToArray());

            CloseGui();
        }

        public void OnClaimPress(AchievementGroupEntry entry)
        {
            // A press is ignored while another claim is animating or when the entry has nothing to
            // claim.
            if (mCurrentEntry != null || !entry.IsAchievementReadyToClaim())
            {
                return;
            }

            // Badge, amount and reward type are copied before the entry is marked claimed; the
            // later steps of the chain use these copies and do not query the entry again.
            mCurrentEntry = entry;
            mEntryBadge = mCurrentEntry.GetCurrentStepBadgeToComplete();
            mRewardAmount = mCurrentEntry.GetCurrentStepRewardAmount();
            mRewardType = mCurrentEntry.AchievementFamily.RewardType;
            mCurrentEntry.SetClaimedAndSerialize();

            StartClaimAnimation();
        }

        /// <summary>
        /// Resources are granted at the start of the animation, and fireworks are set to the
        /// non-paying variant. GoToIdle is cleared before the gift trigger is set.
        /// </summary>
        public void StartClaimAnimation()
        {
            // Animate firework on click
            GrantPlayerResources();
            mFireworks.IsPaying = false;
            mPopupAnimator.ResetTrigger("GoToIdle");
            mPopupAnimator.SetTrigger("StartGiftAnimation");
        }

        public void OnGiftAnimationEnd()
        {
            MasterAudio.PlaySoundAndForget("Daily_Gift_Cheer");

            // The popup badge is reset to the centre at zero scale and native size, then shown,
            // before the animator moves on to the badge stage.
            mBadgeIcon.rectTransform.localPosition = Vector3.zero;
            mBadgeIcon.rectTransform.localScale = Vector3.zero;
            mBadgeIcon.SetNativeSize();
            mBadgeIcon.gameObject.SetActive(true);
            // Transition - indication that achievement has been claimed
            mPopupAnimator.ResetTrigger("StartGiftAnimation");
            mPopupAnimator.SetTrigger("StartBadgeAnimation");
        }

        public void OnClaimAnimationEnd()
        {
            // Swaps the animator to the translation stage and starts the coroutine that moves the
            // badge onto the entry.
            mPopupAnimator.ResetTrigger("StartBadgeAnimation");
            mPopupAnimator.SetTrigger("StartBadgeTranslation");
            StartBadgeCompleteAnimation();
        }

        private void StartBadgeCompleteAnimation()
        {
            StartCoroutine(BadgeAnimLoop());
        }

        /// <summary>
        /// Moves the popup badge linearly, in world position and sizeDelta, from where it is to the
        /// entry's badge over mAnimDuration. At 60 fps each frame adds about 0.0167 / 0.3 ≈ 0.056,
        /// so the flight takes about 18 frames. Vector3.Lerp clamps t to 1, so the last frame lands
        /// exactly on the target.
        /// </summary>
        private IEnumerator BadgeAnimLoop()
        {
            Vector3 startPosition = mBadgeIcon.transform.position;
            Vector3 endPosition = mEntryBadge.transform.position;

            Vector2 startScale = mBadgeIcon.rectTransform.sizeDelta;
            Vector2 endScale = mEntryBadge.rectTransform.sizeDelta;

            float animTime = 0.0f;
            while (animTime < 1.0f)
            {
                animTime += Time.deltaTime / mAnimDuration;
                mBadgeIcon.transform.position = Vector3.Lerp(startPosition, endPosition, animTime);
                // Sizes are lerped as Vector3 with z = 1 and assigned back to sizeDelta, which
                // keeps only x and y.
                mBadgeIcon.rectTransform.sizeDelta = Vector3.Lerp(new Vector3(startScale.x, startScale.y, 1.0f), new Vector3(endScale.x, endScale.y, 1.0f), animTime);
                // Waits one frame per step.
                yield return 0;
            }

            mEntryBadge = null;
            OnBadgeCompleteAnimationEnd();
        }

        private void OnBadgeCompleteAnimationEnd()
        {
            mPopupAnimator.ResetTrigger("StartBadgeTranslation");
            // Left set for the animator to take; the next claim resets it.
            mPopupAnimator.SetTrigger("GoToIdle");
            // Hiding and resetting the popup badge, and recounting completed achievements for the
            // title, are deferred to a callback that the entry runs when its own claim animation
            // finishes.
            System.Action animEnded = delegate
            {
                mBadgeIcon.gameObject.SetActive(false);
                mBadgeIcon.rectTransform.localPosition = Vector3.zero;
                mBadgeIcon.SetNativeSize();
                UpdateCompletedCount();
            };
            mCurrentEntry.OnClaimAnimationFinished(animEnded);

            // mCurrentEntry is cleared right after the callback is handed over, so OnClaimPress
            // accepts a new claim no matter when the entry runs that callback.
            mCurrentEntry = null;
        }

        public override void OnOpenCompleted()
        {
            base.OnOpenCompleted();
            // Auto-scroll only runs when InitView found something to claim.
            if (mHasToScroll)
            {
                StartCoroutine(CenterOnIndex());
            }
        }

        /// <summary>
        /// Blocks input while the list scrolls itself toward the first claimable row, and releases
        /// the block when it finishes. Row height comes from the first bound row, so rows are
        /// treated as equal height and at least one row has to be bound. Example: 7 rows of 200 in
        /// an 800 viewport give maxToScroll = 600, and a fling velocity of (0, 3000).
        /// </summary>
        public IEnumerator CenterOnIndex()
        {
            InputBlockerMask.AddBlockValue(1);
            float oneItemSize = mCreatedEntry[0].GetComponent<RectTransform>().rect.height;
            float scrollSize = mPooledScroll.GetComponent<RectTransform>().rect.height;
            float maxToScroll = Mathf.Max(0, mCreatedEntry.Count * oneItemSize - scrollSize);

            do
            {
                yield return new WaitForEndOfFrame();

                // With no target yet, the list is flung at full speed so the pool binds further
                // rows, until InitItem finds a claimable one.
                if (mTargetToScroll == null)
                {
                    mPooledScroll.velocity = new Vector2(0, maxToScroll) * ScrollFactor;
                    continue;
                }

                int index = mCreatedEntry.IndexOf(mTargetToScroll);
                // The row's local y is negated to compare it with the content's anchored y, which
                // grows as the list scrolls down; the target counts as reached within 1 unit.
                float targetPosition = -mTargetToScroll.GetComponent<RectTransform>().localPosition.y;
                float scrollPosition = mPooledScroll.content.GetComponent<RectTransform>().anchoredPosition.y;

                if (scrollPosition >= targetPosition - 1)
                {
                    // Even once the target is reached, if the target row sits higher than the row
                    // before it in mCreatedEntry, the fling continues; otherwise the list stops.
                    if (index > 0 && -targetPosition > mCreatedEntry[index - 1].GetComponent<RectTransform>().localPosition.y)
                    {
                        mPooledScroll.velocity = new Vector2(0, maxToScroll) * ScrollFactor;
                    }
                    else
                    {
                        mPooledScroll.velocity = Vector2.zero;
                    }
                }
                else if (scrollPosition >= Presenter.AchievementGroups.Count * oneItemSize - scrollSize)
                {
                    mPooledScroll.velocity = Vector2.zero;
                }
                else
                {
                    // Velocity is proportional to the remaining distance, but at least 50: with
                    // the target at 400 and the scroll at 100 this gives 300 × 5 = 1500, and 20
                    // units out it gives 50 × 5 = 250.
                    mPooledScroll.velocity = new Vector2(0, System.Math.Max(targetPosition - scrollPosition, ScrollMinimumMultiplier)) * ScrollFactor;
                }
            }
            while (mTargetToScroll == null || mPooledScroll.velocity != Vector2.zero);
            InputBlockerMask.AddBlockValue(-1);
        }

        /// <summary>
        /// Shared by the claim flow and the retroactive gift. Coffee, Donut and Steak map to small,
        /// medium and large energy packs, and the three booster rewards map to booster inventory.
        /// Any other reward value grants nothing.
        /// </summary>
        public static void GiveResources(int rewardAmount, AchievementsFamily.AchievementReward reward)
        {
            switch (reward)
            {
                case AchievementsFamily.AchievementReward.Cash:
                    ResourcesHelper.GiveResource(ResourceType.Cash, rewardAmount);
                    break;

                case AchievementsFamily.AchievementReward.Coffee:
                    InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Small, rewardAmount);
                    break;

                case AchievementsFamily.AchievementReward.Donut:
                    InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Medium, rewardAmount);
                    break;

                case AchievementsFamily.AchievementReward.Steak:
                    InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Large, rewardAmount);
                    break;

                case AchievementsFamily.AchievementReward.BoosterRewind:
                    TacticalBooster.AddBoosterToInventory(BoosterInventory.TacticalBoosterType.Time, rewardAmount);
                    break;

                case AchievementsFamily.AchievementReward.BoosterHint:
                    TacticalBooster.AddBoosterToInventory(BoosterInventory.TacticalBoosterType.Helper, rewardAmount);
                    break;

                case AchievementsFamily.AchievementReward.BoosterMultiplier:
                    TacticalBooster.AddBoosterToInventory(BoosterInventory.TacticalBoosterType.Multiplier, rewardAmount);
                    break;
            }
        }

        private void GrantPlayerResources()
        {
            // Does nothing unless a claim is in progress.
            if (mCurrentEntry == null)
            {
                return;
            }

            var happyHoursConfig = SwrveConfig.Get<HappyHoursConfig>();
            // The happy-hours modifier is looked up by the reward type's enum name, and its result
            // replaces the stored amount before it is granted and shown.
            mRewardAmount = happyHoursConfig.ApplyResourceModifier(mRewardAmount, mRewardType.ToString());

            GiveResources(mRewardAmount, mRewardType);

            mRewardSprite.sprite = GetSpriteForReward(mRewardType);
            mLabel.text = string.Format("+{0}", mRewardAmount);
        }
    }
}
