/*
 * Drives the friend-referral screen, which has a reward progress area and an animated list of
 * referred friends. Init picks the step-1 or step-2 invite section by whether any friend is
 * recruited, fills the chosen RewardArea from the presenter's reward step, and passes the referral
 * data to ReferralsArea. ReferralsArea sorts a copy of the data and fills a pooled scroll list.
 * Coroutines then animate the rows in. If the leading referrals have reached the required level
 * without giving credit yet, they get level-up effects and an auto-scroll, and
 * OnFriendsLevelUpFeedbackCompleted is raised. Each sequence's follow-up steps are queued on
 * OnReferralAnimationEnd, which is invoked and then emptied. Claiming a reward hides the claim
 * button and refreshes the bar with the next reward step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CoreEngine;
using static Helper;
using CoreEngine.Loader;
using CoreEngine.Social;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
	[MockModel(typeof(MockFriendReferralModel))]
	[GUI(typeof(FriendReferralPresenter))]
	public class FriendReferralView : GUIBaseView, IFriendReferralView
	{
		#region Inspector

		[SerializeField]
		private ReferralsArea mReferrals;

		[SerializeField]
		private RewardArea mRewardAreaStep1;

		[SerializeField]
		private RewardArea mRewardAreaStep2;

		[SerializeField]
		private GameObject mInviteSectionStep1;

		[SerializeField]
		private GameObject mInviteSectionStep2;

		[SerializeField]
		private Text mWakeUpText;

		[SerializeField]
		private Button mNativeIosInviteButton;

		[SerializeField]
		private Button mNativeAndroidInviteButton;

		[SerializeField]
		private Button mWakeupButton;

		#endregion

		#region Native

		[SerializeField]
		private Texture2D mOSSharePicture;

		#endregion

// ReSharper disable once InconsistentNaming
		private RewardArea mCurrentRewardArea;
		/// <summary>
		/// Reward step shown by mCurrentRewardArea; read from the presenter in Init and again once
		/// a claim animation completes.
		/// </summary>
		private FriendReferralModel.RewardData mRewardData;

		/// <summary>
		/// Subscriptions go straight to the nested ReferralsArea event, so mReferrals must already
		/// be deserialized when callers attach.
		/// </summary>
		public event Action OnFriendsLevelUpFeedbackCompleted
		{
			add { mReferrals.OnFriendsLevelUpFeedbackCompleted += value; }
			remove { mReferrals.OnFriendsLevelUpFeedbackCompleted -= value; }
		}

		private FriendReferralPresenter Presenter
		{
			// The as-cast yields null when mPresenter is another type, and every Presenter call in
			// this view would then throw.
			get { return mPresenter as FriendReferralPresenter; }
		}

		#region Unity Methods

		/// <summary>
		/// The two cheat actions exist only while the view is enabled; OnDisable removes them by
		/// the same IDs.
		/// </summary>
		public void OnEnable()
		{
			CheatMenu.AddAction("AddFakeOverLeveledFriend", "Add Fake Underleveled Friend", KeyCode.None,
				() =>
				{
					// Unity's integer Random.Range excludes its maximum, so this passes a level
					// from 0 to 9; the second action passes 10 to 19.
					Presenter.CheatAddFakeFriend(UnityEngine.Random.Range(0, 10));
				});

			CheatMenu.AddAction("AddFakeUnderLeveledFriend", "Add Fake Overleveled Friend", KeyCode.None,
				() =>
				{
					Presenter.CheatAddFakeFriend(UnityEngine.Random.Range(10, 20));
				});
		}

		public void OnDisable()
		{
			CheatMenu.RemoveItem("AddFakeOverLeveledFriend");
			CheatMenu.RemoveItem("AddFakeUnderLeveledFriend");
		}

		#endregion

		#region Initialize Method

		public void Init(IList<FriendReferralPresenter.ReferralData> referralsData)
		{
			mRewardData = Presenter.RewardStepData;

			// With no recruited friend the step-1 section and area are used, otherwise step 2.
			if (Presenter.CurrentFriendCount == 0)
			{
				SetupInviteSection(mRewardAreaStep1, false);
			}
			else
			{
				SetupInviteSection(mRewardAreaStep2, true);
			}
            // The same formatted level text is both the empty-list explanation and the wake-up
            // label.
            string levelUpExplanation = string.Format(LocalizationManager.GetLocal(LevelLocale), Presenter.RequiredLevel);
			mReferrals.Init(referralsData, Presenter.RequiredLevel, levelUpExplanation);
			mWakeUpText.text = levelUpExplanation;
		}

		/// <summary>
		/// Exactly one of the two invite sections is shown. mCurrentRewardArea must be assigned
		/// before RefreshInviteSection, which writes to it.
		/// </summary>
		private void SetupInviteSection(RewardArea rewardArea, bool hasRecruitedFriends)
		{
			mInviteSectionStep1.SetActive(!hasRecruitedFriends);
			mInviteSectionStep2.SetActive(hasRecruitedFriends);

			mCurrentRewardArea = rewardArea;

			// The bar jumps to its value without a transition here; OnOpenCompleted refreshes it
			// again with a transition.
			RefreshInviteSection(true);

            // The wake-up button exists only when the UseSwrveSdk flag is set; DisablePush can
            // later make it non-interactable.
            mWakeupButton.gameObject.SetActive(SwrveWrapper.UseSwrveSdk);
		    mWakeupButton.interactable = Presenter.CanUseWakeupFriends;
        }

		#endregion

		#region Behaviour Methods

		/// <summary>
		/// ReferralsArea is a plain serialized class that receives no Unity callbacks, so its
		/// auto-scroll step is driven from here.
		/// </summary>
		private void FixedUpdate()
		{
			mReferrals.FixedUpdate();
		}

		#endregion

		#region Events

		public void OnClaimClicked()
		{
			// OnClaimAnimCompleted runs when the presenter's claim sequence ends.
			Presenter.OnClaimClicked(OnClaimAnimCompleted);
		}

		private void OnClaimAnimCompleted()
		{
			mCurrentRewardArea.ToggleRewardButton(false);

			// The step is re-read after the claim, so the bar and labels show the next reward
			// step.
			mRewardData = Presenter.RewardStepData;
			RefreshInviteSection(false);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The bar runs from one below the previous step's requirement to the current requirement,
		/// clamped at 0. For example, previous 5, required 10 and old count 7 give a bar from 4 to
		/// 10 with target 7; previous 0 gives minimum 0 instead of -1.
		/// </summary>
		private void RefreshInviteSection(bool withoutTransition = false)
		{
			int min = Mathf.Max(0, Presenter.PreviousRequiredFriendNumber - 1);

			mCurrentRewardArea.SetupBar(min, Presenter.OldFriendCount, mRewardData.RequiredFriends, withoutTransition);
			mCurrentRewardArea.SetRequiredCount(mRewardData.RequiredFriends);
			mCurrentRewardArea.RewardQuantity = mRewardData.RewardAmount;
		}

		#endregion

		#region IFriendReferralView 

		public void OnCloseClicked()
		{
			// Coroutines on the scroll list are stopped before the presenter closes the screen.
			mReferrals.StopAllCoroutines();
			Presenter.Close();
		}

		public void OnWakeupFriendsClicked()
		{
			Presenter.WakeupFriends();
		}

		public void OnFacebookRecruitClicked()
		{
			Presenter.FacebookRecruit();
		}

		public void OnNativeRecruitClicked()
		{
			Presenter.NativeRecruit(mOSSharePicture);
		}
		#endregion

		/// <summary>
		/// Once the opening transition ends, the bar is refreshed again, this time animated.
		/// </summary>
		public override void OnOpenCompleted()
		{
			base.OnOpenCompleted();
			RefreshInviteSection(false);
		}
        private const string LevelLocale =  "PARRAINAGE_LEVEL_UP";

        /// <summary>
        /// The wake-up button stays visible but can no longer be pressed.
        /// </summary>
        public void DisablePush()
        {
            mWakeupButton.interactable = false;
        }
        #region ReferralArea Class

		/// <summary>
		/// Not a MonoBehaviour: coroutines run through CoroutineHelper or on mReferralsScroll, and
		/// FixedUpdate is called by the outer view.
		/// </summary>
		[Serializable]
		public class ReferralsArea
		{
			private const string ReferralAppearanceAnim = "ReferralAppearance";
			private const string ReferralLevelThresholdReachedAnim = "ReferralLevelThresholdReached";
			private const string ReferralArrivalSound = "Roulette_Turn";
			private const string ReferralLevelUpSound = "Bouton_Stop";

			private const string TitleLocalID = "PARRAINAGE_FRIEND_LIST";

			/// <summary>
			/// Used to pad the appearance wait when there are fewer rows and in the auto-scroll
			/// position maths.
			/// </summary>
			private const int NumberOfVisibleReferrals = 5;

			[SerializeField]
			private PooledScrollList mReferralsScroll;

			[SerializeField]
			private VerticalLayoutGroup mReferralsLayout;

			[SerializeField]
			private LayoutElement mBaseReferral;

			[SerializeField]
			private Scrollbar mScrollbar;

			[SerializeField]
			private float mSecondsPerReferralDuringAutoScrollUp = 0.05f;

			[SerializeField]
			private float mSecondsBeforeAutoScrollUp = 0.67f;

			[SerializeField]
			private float mSecondsBetweenReferralsArrival;

			/// <summary>
			/// The first this-many level-up rows animate in place; later ones also scroll the list
			/// down.
			/// </summary>
			[SerializeField]
			private int mReferralsToAnimateBeforeAutoScrollDown = 3;

			[SerializeField]
			private Text mTitle;

			[SerializeField]
			private GameObject mReferFriendsExplanation;

			[SerializeField]
			private Text mEmptyListLabel;

			private List<FriendReferralPresenter.ReferralData> mReferralsData;

			private bool mIsScrollingUp;
			private float mCurrentTime;
			private float mScrollUpTime;
			private float mStartingNormalizedScrollPosition;

			private ImageLoader mImageLoader;

			/// <summary>
			/// Stays at int.MaxValue until InitList runs, so no referral counts as reaching the
			/// level before that.
			/// </summary>
			private int mLevelThreshold = int.MaxValue;

			/// <summary>
			/// Starts as an empty delegate, so invoking it never meets a null.
			/// </summary>
			public event Action OnFriendsLevelUpFeedbackCompleted = () => { };

			/// <summary>
			/// One-shot queue of follow-up actions; CallAnimationEndEvent runs it and then empties
			/// it.
			/// </summary>
			private event Action OnReferralAnimationEnd;

			public void Init(IList<FriendReferralPresenter.ReferralData> referralsData, int levelThreshold, string emptyListExplanation)
			{
				mImageLoader = new ImageLoader(SocialController.GetProfileImagesCache(SocialNetwork.Facebook));

				// For a null or empty list only the explanation is shown and InitList is skipped,
				// which leaves mReferralsData null.
				bool noFriend = referralsData == null || referralsData.Count == 0;
				mReferFriendsExplanation.SetActive(noFriend);
				mTitle.gameObject.SetActive(!noFriend);
				mScrollbar.gameObject.SetActive(!noFriend);

				if (!noFriend)
				{
					InitList(referralsData, levelThreshold);
					SetTitle(referralsData.Count);
				}
				else
				{
					mEmptyListLabel.text = emptyListExplanation;
				}
			}

			private void InitList(IList<FriendReferralPresenter.ReferralData> referralsData, int levelThreshold)
			{
				mLevelThreshold = levelThreshold;

				// The caller's list is copied, so sorting does not reorder it.
				// GetReferralsReachingRequiredLevelCount counts only the leading run of this
				// sorted list.
				mReferralsData = new List<FriendReferralPresenter.ReferralData>(referralsData);
				mReferralsData.Sort();

				// Pooled rows get their content through InitReferral, by data index, and are
				// cleared through ResetReferral when reused.
				mReferralsScroll.Initialize(mReferralsData.Count, mBaseReferral, InitReferral, ResetReferral);

				int levelReachedCount = GetReferralsReachingRequiredLevelCount();
				// The level-up effects are queued to start only after the appearance animation has
				// finished.
				if (levelReachedCount > 0)
				{
					OnReferralAnimationEnd += () =>
					{
						CoroutineHelper.StartCoroutine(PlayLevelThresholdReachedFX(levelReachedCount));
					};
				}

				CoroutineHelper.StartCoroutine(DisplayReferrals());
			}

			private void SetTitle(int friendCount)
			{
				mTitle.text = string.Format(LocalizationManager.GetLocal(TitleLocalID), friendCount);
			}

			/// <summary>
			/// The queued order matters: when the reverse hide animation ends, the data is
			/// re-sorted, the row contents refresh, and Show plays the rows in again.
			/// </summary>
			public void Reset()
			{
				OnReferralAnimationEnd += mReferralsData.Sort;
				OnReferralAnimationEnd += mReferralsScroll.RefreshItemsContent;
				OnReferralAnimationEnd += Show;

				CoroutineHelper.StartCoroutine(DisplayReferrals(false));
			}

			public void Show()
			{
				CoroutineHelper.StartCoroutine(DisplayReferrals());
			}

			public void StopAllCoroutines()
			{
				mReferralsScroll.StopAllCoroutines();
			}

			private void InitReferral(GameObject referral, int index)
			{
				referral.GetComponent<ReferralItem>().Init(mReferralsData[index], mImageLoader);
			}

			private void ResetReferral(GameObject referral)
			{
				referral.GetComponent<ReferralItem>().Reset();
			}

			/// <summary>
			/// Display plays each row's appearance forward at speed 1, first to last. Hiding plays
			/// it in reverse at speed 2, last to first. The waits are divided by 2 when hiding, so
			/// a 0.1 s gap becomes 0.05 s.
			/// </summary>
			private IEnumerator DisplayReferrals(bool display = true)
			{
				mScrollbar.interactable = false;
				mReferralsScroll.enabled = false;

				float animSpeed = display ? 1 : -2;

				float animStartTime = display ? 0 : 1;
				float timeDivider = Mathf.Abs(animSpeed);

				Transform referrals = mReferralsLayout.transform;
				// Iterates the physical pooled rows under the layout, not every data item.
				for (int i = 0; referrals != null && i < referrals.childCount; ++i)
				{
					Animation referral = referrals.GetChild(display ? i : referrals.childCount - 1 - i).GetComponent<Animation>();
					referral.gameObject.SetActive(true);

					// Animation
					referral[ReferralAppearanceAnim].speed = animSpeed;
					// Reverse playback starts at normalizedTime 1, so the row goes from shown to
					// hidden. When displaying, a sound also plays with a volume that falls by row:
					// with 5 rows, row 0 plays at 0.25 and row 4 at 0.05.
					referral[ReferralAppearanceAnim].normalizedTime = animStartTime;
					referral.Play(ReferralAppearanceAnim);

					// Sound
				    if (display)
                        MasterAudio.PlaySoundAndForget(ReferralArrivalSound, (0.25f*(referrals.childCount - i)) / referrals.childCount, 0.75f, referral[ReferralAppearanceAnim].time);

					// Waits
					if (i < referrals.childCount - 1)
					{
						yield return new WaitForSeconds(mSecondsBetweenReferralsArrival / timeDivider);
					}
					else
					{
						// The last row waits for its whole animation, so the sequence ends when
						// that row finishes.
						yield return new WaitForSeconds(referral[ReferralAppearanceAnim].time / timeDivider);
					}
				}

				if (referrals != null)
				{
					// Pads the sequence when there are fewer than five rows: 3 rows with a 0.1 s
					// gap add 0.2 s, and five or more add 0.
					yield return new WaitForSeconds(Mathf.Max(0, mSecondsBetweenReferralsArrival * (NumberOfVisibleReferrals - referrals.childCount)));
				}

				if (mReferralsScroll != null)
				{
					mReferralsScroll.enabled = true;
					mScrollbar.interactable = true;
					CallAnimationEndEvent();
				}
			}

			/// <summary>
			/// Scrolling and GUI input stay locked for the whole sequence: per-referral effects,
			/// the feedback event, a pause, then the scroll back to the top.
			/// </summary>
			private IEnumerator PlayLevelThresholdReachedFX(int levelReachedCount)
			{
				mScrollbar.interactable = false;
				mReferralsScroll.enabled = false;
				LockInputManager.DisableGUIInput(false);

				yield return mReferralsScroll.StartCoroutine(LoopThroughThresholdReachingReferrals(levelReachedCount));

				if (OnFriendsLevelUpFeedbackCompleted != null)
				{
					OnFriendsLevelUpFeedbackCompleted();
				}

				yield return new WaitForSeconds(mSecondsBeforeAutoScrollUp);

				yield return mReferralsScroll.StartCoroutine(ScrollUpCompletely(levelReachedCount));

				mScrollbar.interactable = true;
				mReferralsScroll.enabled = true;
				
				LockInputManager.EnableGUIInput(false);

				// If some referrals did not qualify, Reset hides, re-sorts and replays the list;
				// if every referral qualified, only the queued end actions run.
				if (levelReachedCount < mReferralsData.Count)
				{
					Reset();
				}
				else
				{
					CallAnimationEndEvent();
				}
			}

			private IEnumerator LoopThroughThresholdReachingReferrals(int levelReachedCount)
			{
				Transform referrals = mReferralsLayout.transform;
				Transform referralToAnimate = referrals.GetChild(0);

				float lastScrollPosition = 1;
				
				for (int i = 0; i < levelReachedCount; ++i)
				{
					referralToAnimate.GetComponent<Animation>().Play(ReferralLevelThresholdReachedAnim);
					MasterAudio.PlaySoundAndForget(ReferralLevelUpSound, 0.15f, 3.8f);
					// Marking the data credited means the later re-sort and refresh show these
					// rows with the credited background, and they no longer count as reaching the
					// level.
					mReferralsData[i].HasGivenCredit = true;

					if (i >= mReferralsToAnimateBeforeAutoScrollDown)
					{
						mReferralsScroll.enabled = true;
						float currentTime = 0;
						// Position 1 is the top. For example, 20 referrals, 5 visible, threshold 3
						// and i = 5 give 1 - 2/15, about 0.867, reached over one arrival gap.
						float nextScrollPosition = 1 - (float)(i - mReferralsToAnimateBeforeAutoScrollDown) / (mReferralsData.Count - NumberOfVisibleReferrals);
						while (currentTime <= mSecondsBetweenReferralsArrival)
						{
							mReferralsScroll.verticalNormalizedPosition = Mathf.Lerp(lastScrollPosition, nextScrollPosition, currentTime/mSecondsBetweenReferralsArrival);
							currentTime += Time.deltaTime;
							yield return null;
						}
						lastScrollPosition = nextScrollPosition;
					}
					else
					{
						yield return new WaitForSeconds(mSecondsBetweenReferralsArrival);
					}
					
					// The next row is the one physically after the current one in the pool; at the
					// last child the same row is reused.
					int nextReferralIndex = mReferralsScroll.GetItemPhysicalIndex(referralToAnimate.gameObject) + 1;
					if (nextReferralIndex < referrals.childCount)
					{
						referralToAnimate = referrals.GetChild(nextReferralIndex);
					}
				}

				yield return null;
			}

			/// <summary>
			/// Only sets state and waits; FixedUpdate moves the list. Duration is seconds per
			/// referral times the count, for example 0.05 × 8 = 0.4 s.
			/// </summary>
			private IEnumerator ScrollUpCompletely(int levelReachedCount)
			{
				mCurrentTime = 0;
				mScrollUpTime = mSecondsPerReferralDuringAutoScrollUp * levelReachedCount;
				mStartingNormalizedScrollPosition = mReferralsScroll.verticalNormalizedPosition;

				mIsScrollingUp = true;
				yield return new WaitForSeconds(mScrollUpTime);
				mIsScrollingUp = false;
			}

			public void FixedUpdate()
			{
				if (mIsScrollingUp)
				{
					mCurrentTime += Time.deltaTime;
					// Mathf.Lerp clamps t at 1, so frames past the duration keep the list at the
					// top.
					mReferralsScroll.verticalNormalizedPosition = Mathf.Lerp(mStartingNormalizedScrollPosition, 1, mCurrentTime/mScrollUpTime);
				}
			}

			/// <summary>
			/// Handlers run once; replacing the delegate stops them repeating at the end of the
			/// next sequence.
			/// </summary>
			private void CallAnimationEndEvent()
			{
				if (OnReferralAnimationEnd != null)
				{
					OnReferralAnimationEnd();
				}
				OnReferralAnimationEnd = () => { };
			}

			/// <summary>
			/// Counts consecutive uncredited referrals at or above the threshold from the start,
			/// stopping at the first that does not qualify. With threshold 296, levels 300, 298,
			/// 100, 297 give 2.
			/// </summary>
			private int GetReferralsReachingRequiredLevelCount()
			{
				int referralCount = 0;

				for (int i = 0; i < mReferralsData.Count; ++i)
				{
					if (!mReferralsData[i].HasGivenCredit && mReferralsData[i].Level >= mLevelThreshold)
					{
						++referralCount;
					}
					else
					{
						break;
					}
				}

				return referralCount;
			}
		}

		#endregion

		#region RewardArea Class

		/// <summary>
		/// Shows either the progress bar or the claim button, never both.
		/// </summary>
		[Serializable]
		public class RewardArea
		{
			private const string RequiredFriendsLocale = "PARRAINAGE_RECRUITS_NEEDED";

			[SerializeField]
			private Text mRequiredFriendLabel;

			[SerializeField]
			private ProgressBar mProgressBar;

			[SerializeField]
			private Text mRewardQuantity;

			[SerializeField]
			private Button mClaimButton;

			public int RewardQuantity
			{
				// Write-only; shows the amount with thousands separators.
				set { mRewardQuantity.text = value.ToStringWithThousandsSeparator(); }
			}

			/// <summary>
			/// Sets the bar's range before its target value.
			/// </summary>
			public void SetupBar(int minimum, int current, int maximum, bool withoutTransition = false)
			{
				mProgressBar.Minimum = minimum;
				mProgressBar.Maximum = maximum;
				mProgressBar.SetTargetValue(current, withoutTransition);
				mProgressBar.OnTargetReached += OnTargetReached;
			}

			public void SetRequiredCount(int count)
			{
				mRequiredFriendLabel.text = string.Format(LocalizationManager.GetLocal(RequiredFriendsLocale), count);
			}

			public void ToggleRewardButton(bool showButton)
			{
				mProgressBar.gameObject.SetActive(!showButton);
				mClaimButton.gameObject.SetActive(showButton);
			}

			private void OnTargetReached()
			{
				// Only a full bar swaps to the claim button. With minimum 4, maximum 10 and
				// current 7 the bar stays.
				if (mProgressBar.IsMaximumReached)
				{
					ToggleRewardButton(true);
				}
			}
		}

		#endregion
	}
}
