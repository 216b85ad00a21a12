/*
 * Shows a horizontally scrolling strip of helper buttons next to fixed generic, share and invite
 * buttons, and keeps live item views only for list positions near the visible window by recycling
 * them through a pool. PopulateHelpers builds the fixed buttons one after another through chained
 * promises and then fills the pool. Once the pool is filled, Update runs each frame: it releases
 * views that scrolled out of range, acquires views for newly needed positions, eases the container
 * toward an arrow-click target, and on its first pass starts the appear animation and tells the
 * presenter the view is ready. AcquiredHelpers maps positions in mHelpers to live views, and
 * mHelperItemModels maps each pooled view to the model whose Helper is reassigned on reuse. A
 * self-restarting coroutine flashes the buttons in turn until Dispose stops all coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using Taldavex;
using Fentera.Extensions;
using DarkTonic.MasterAudio;
using Taldavex.Promise;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelsaZa
{
	[GUI(typeof(HelperSelectionPresenter))]
	public sealed class HelperSelectionView : GUIBaseView, IGUIView, IHelperSelectionView
	{
		/// <summary>
		/// Keyed by index into mHelpers rather than by visible slot; entries are added in
		/// AcquireHelper, removed in AdjustCurrentHelpers, and enumerated by FlashAnimation across
		/// yields.
		/// </summary>
		private Dictionary<int, HelperItemView> AcquiredHelpers = new Dictionary<int, HelperItemView>();
		/// <summary>
		/// Replaced by Presenter.Helpers in PopulateHelpers; its count sets the container width,
		/// the scroll limits and the upper bound of acquired positions.
		/// </summary>
		private IList<Helper> mHelpers = new List<Helper>();

		/// <summary>
		/// Extra positions kept acquired beyond each edge of the visible window so scrolling does
		/// not expose empty slots.
		/// </summary>
		private const int HelperPadding = 2;
		private const int HelperSpacing = 7;
		private const int MaxHelpersShown = 5;
		private const float StepAdjustment = 5f;
		private const float DecelFactor = 0.8f; // 1.0f for no decel
		private const string TutorialAnimationName = "PulsingOutlineLegacy";

		private const float mFlashIntervalBetweenHelperButton = 0.2f;
		private const float mFlashIntervalBetweenFlashSession = 5f;

		/// <summary>
		/// Captured once the fixed buttons exist; scroll offsets are measured from it, and
		/// scrolling toward later helpers makes the offset negative.
		/// </summary>
		private float mInitialScrollContainerPos;
		private float mTargetScrollContainerPos;
		private RectTransform mBaseHelperRectTransform;
		/// <summary>
		/// True from an arrow click until the container reaches its target or the user starts a
		/// drag.
		/// </summary>
		private bool mMovesFromKeys;

		[SerializeField]
		private Button mLeftButton;

		[SerializeField]
		private Button mRightButton;

		[SerializeField]
		private ScrollRect mScrollRect;

		[SerializeField]
		private Mask mMask;

		[SerializeField]
		private GameObject mScrollContainer;

		[SerializeField]
		private HelperPool mHelperPool;

		[SerializeField]
		private GameObject mGenericHelper = null;

		[SerializeField]
		private GameObject mInviteHelper = null;

		[SerializeField]
		private GameObject mOSShareHelper = null;

		[SerializeField]
		private GameObject mBaseHelper = null;

		[SerializeField]
		private Animation mHighlightAnimation = null;

		[SerializeField]
		private Texture2D mOSSharePicture = null;

		private IHelperItemView mGenericHelperView = null;
		private IHelperItemView mInviteHelperView = null;
		private IHelperItemView mOSShareHelperView = null;

		/// <summary>
		/// Set whenever the acquired set changes so FlashAnimation stops walking AcquiredHelpers; a
		/// Dictionary enumerator throws if the dictionary changed before its next MoveNext.
		/// </summary>
		private bool areHelpersDirty = false;
		private bool mDisposed = false;

		private Dictionary<HelperItemView, IHelperItemModel> mHelperItemModels = new Dictionary<HelperItemView, IHelperItemModel>();

		public HelperSelectionView()
		{
		}
		private HelperSelectionPresenter Presenter { get { return mPresenter as HelperSelectionPresenter; } }

		public override bool IsRoot { get { return true; } }

		/// <summary>
		/// Horizontal pitch of one helper slot (width plus spacing); 0 until the base rect is
		/// known.
		/// </summary>
		private float RealHelperSize { get { return mBaseHelperRectTransform != null ? mBaseHelperRectTransform.sizeDelta.x + HelperSpacing : 0; } }

		/// <summary>
		/// Stays true until the first Update after the pool is filled, and until then newly
		/// acquired views keep their initializing state for the staggered appear animation.
		/// </summary>
		private bool isInitializing = true;

		/// <summary>
		/// Creates a Friend-type view around an empty Helper under the pool object, initializes it
		/// and releases it straight into the pool; the recorded model lets AcquireHelper later
		/// assign real helper data to the same view.
		/// </summary>
		private IPromise AddHelperToPool()
		{
			IHelperItemModel helperModel = new HelperItemModel(new Helper(), HelperItemModel.HelperItemType.Friend, Presenter.Side, OnHelperSelected);
			return GUIManager.ShowUI<HelperItemView>(new GUIManager.ShowDescription()
			{
				model = helperModel, 
				parentContainer = this.mHelperPool.gameObject,
				canvasOverride = GUIManager.CanvasOverride.ZeroDepth,
			}).Then(helperGUIBaseView =>
			{
				helperGUIBaseView.Initialize();
				mHelperPool.ReleaseHelper(helperGUIBaseView, false);
				mHelperItemModels.Add(helperGUIBaseView, helperModel);
			});
		}

		public IPromise PopulateHelpers()
		{
			IList<Helper> helpers = Presenter.Helpers;
			mHelpers = helpers;

			Helper genericHelperModel = new Helper(Presenter.Side == TaskData.Side.White ? LocalizationManager.GetLocal("CH_DEBRA_SHORT") : LocalizationManager.GetLocal("CH_HARRY_SHORT"));
			IHelperItemModel helperItemModel = new HelperItemModel(genericHelperModel, HelperItemModel.HelperItemType.Generic, Presenter.Side, OnHelperSelected);

			// The chain fixes the order: generic view, then the share view only if sharing is
			// available, then the invite view, then the pool fill.
			return GUIManager.ShowUI<HelperItemView>(helperItemModel, () => { }, false, mGenericHelper, true, false, true).
				ThenAsync<HelperItemView>((helperItemView) =>
				{
					mGenericHelperView = helperItemView;
					helperItemView.Initialize();

					//if there are no other helpers or if the generic is on cooldown select it
					if (helpers.Count == 0 || helpers[0] != null && helpers[0].CooldownEndTime > TaldavexSingleton.CurrentTime)
					{
						mGenericHelperView.Select();
					}

					if (mBaseHelperRectTransform == null)
						mBaseHelperRectTransform = mBaseHelper.GetComponent<RectTransform>();

					ResizeScrollContainer();

					if (!Sharing.Available)
					{
						// Returning a null view skips the share button; the next step checks for
						// null before using it.
						return Deferred<HelperItemView>.Success(null);
					}

					// Adjust helperMask size
					// - Retrieve game objects
					RectTransform maskRect = (RectTransform)mMask.transform;
					RectTransform shareButtonRect = (RectTransform)mOSShareHelper.transform;
					RectTransform inviteButtonRect = (RectTransform)mInviteHelper.transform;
					// - Adjust mask
					float offset = inviteButtonRect.anchoredPosition.x - shareButtonRect.anchoredPosition.x;
					// The mask is narrowed by the horizontal gap between the invite and share
					// buttons; for example invite at x 300, share at x 200 and mask width 800
					// gives a new width of 700.
					maskRect.sizeDelta = new Vector2(maskRect.sizeDelta.x - offset, maskRect.sizeDelta.y);

					IHelperItemModel oSShareModel = new HelperItemModel(null, HelperItemModel.HelperItemType.OSShare, Presenter.Side, OnOSShareClicked);
					return GUIManager.ShowUI<HelperItemView>(oSShareModel, () => { }, false, mOSShareHelper, true, false, true);
				}).
				ThenAsync<HelperItemView>((HelperItemView helperItemView) =>
				{
					if (helperItemView != null)
					{
						mOSShareHelperView = helperItemView;
						helperItemView.Initialize();
					}

					IHelperItemModel inviteModel = new HelperItemModel(null, HelperItemModel.HelperItemType.Invite, Presenter.Side, OnInviteFriendClicked);
					return GUIManager.ShowUI<HelperItemView>(inviteModel, () => { }, false, mInviteHelper, true, false, true);
				}).
				ThenAsync(inviteHelperItemView =>
				{
					mInviteHelperView = inviteHelperItemView;
					mInitialScrollContainerPos = mScrollContainer.transform.localPosition.x; 

					inviteHelperItemView.Initialize();

					// Adds one pooled view per free pool slot and resolves only when every one has
					// been created and released.
					int helpersToFill = this.mHelperPool.FillRemaining;
					List<IPromise> helperAdding = new List<IPromise>(helpersToFill);

					for (int i = 0; i < helpersToFill; ++i)
					{
						helperAdding.Add(AddHelperToPool());
					}

					return Deferred<object>.When(helperAdding.ToArray());
				}).
				Then(() =>
				{
					DelayButtonFlash(); // start flashing

					// Need to attach this lower to the GUIManager receives it
					(this.mScrollRect as HelperScrollRect).BeginDrag += this.HandleBeginDrag;
				});
		}

		private void ResizeScrollContainer()
		{
			RectTransform tempRect = mScrollContainer.GetComponent<RectTransform>();
			// Width is count times the slot pitch plus one leading gap; 10 helpers of width 100
			// give 10 * 107 + 7 = 1077.
			tempRect.sizeDelta = new Vector2(mHelpers.Count * (mBaseHelperRectTransform.sizeDelta.x + HelperSpacing) + HelperSpacing, tempRect.sizeDelta.y);
			mBaseHelperRectTransform.localPosition = new Vector2(HelperSpacing, mBaseHelperRectTransform.localPosition.y);
		}

		public void DelayButtonFlash()
		{
			StartCoroutine("FlashAnimation");
		}

		/// <summary>
		/// Flashes the generic button, then each acquired helper, then share and invite, waits five
		/// seconds and starts itself again; a pop-up being open skips or cuts short each part.
		/// </summary>
		private IEnumerator FlashAnimation()
		{
			// flashing the generic helper button
			if (mGenericHelperView != null && GUIManager.HasOpenedPopup == false)
			{
				mGenericHelperView.FlashButton();
				yield return new WaitForSeconds(mFlashIntervalBetweenHelperButton);
			}

			areHelpersDirty = false; // clear the flag before entering the foreach loop, something might break this

			foreach (HelperItemView view in AcquiredHelpers.Values)
			{
				if (view == null || GUIManager.HasOpenedPopup) break;

				view.FlashButton();
				yield return new WaitForSeconds(mFlashIntervalBetweenHelperButton);

				// Acquiring or releasing during the wait changes the dictionary, so the loop ends
				// before the enumerator is advanced.
				if (areHelpersDirty)  break;
			}

			if (mOSShareHelperView != null && GUIManager.HasOpenedPopup == false)
			{
				mOSShareHelperView.FlashOSShareHelper();
			}

			if (mInviteHelperView != null && GUIManager.HasOpenedPopup == false)
			{
				mInviteHelperView.FlashInviteHelper();
			}

			yield return new WaitForSeconds(mFlashIntervalBetweenFlashSession);

			// Starting a fresh instance by name keeps the cycle going indefinitely; only
			// StopAllCoroutines in Dispose ends it.
			StartCoroutine("FlashAnimation");
		}

		//Acquires new helper at position logicPosition from the logic helpers list (NOT from the visible helpers!!!)
		public void AcquireHelper(int logicPosition)
		{
			Helper helperData = mHelpers[logicPosition];
			areHelpersDirty = true;

			// The pool is told, by reference comparison, whether this helper is the presenter's
			// selected one.
			HelperItemView helperItemView = mHelperPool.AcquireHelper(helperData != null && (object) helperData == (object) Presenter.Model.SelectedHelper);
			// A position with no view left in the pool stays unacquired, and the next
			// AdjustCurrentHelpers pass tries it again because it checks ContainsKey.
			if (helperItemView == null) return;

			AcquiredHelpers.Add(logicPosition, helperItemView);
			helperItemView.transform.SetParent(mBaseHelper.transform, false);

			helperItemView.GetComponent<PlayMakerFSM>().SendEvent("OnOpen");

			// Reuses the model recorded for this pooled view, so the view shows the helper at this
			// position.
			mHelperItemModels[helperItemView].Helper = helperData;

			// Position recalculations
			RectTransform tempRect = helperItemView.GetComponent<RectTransform>();

			if (mBaseHelperRectTransform == null)
				mBaseHelperRectTransform = mBaseHelper.GetComponent<RectTransform>();

			tempRect.anchorMin = new Vector2(0.5f, 0.5f);
			tempRect.anchorMax = new Vector2(0.5f, 0.5f);

			tempRect.sizeDelta = mBaseHelperRectTransform.sizeDelta;

			// Centre-anchored position from the logic index; with width 100 and position 3, x = 3
			// * 107 + 50 = 371.
			tempRect.localPosition = new Vector2(logicPosition * (tempRect.sizeDelta.x + HelperSpacing) + tempRect.sizeDelta.x / 2, tempRect.sizeDelta.y / 2);

			if (!this.isInitializing) helperItemView.IsInitializing = false;

			// With nothing selected, the first position picks itself if it holds the player,
			// otherwise the generic button is selected.
			if (Presenter.Model.SelectedHelper == null && logicPosition == 0)
			{
				if (helperData != null && helperData.IsPlayer)
				{
					helperItemView.Select();
				}
				else
				{
					mGenericHelperView.Select();
				}
			}
		}

		private void SetupSideButtons(float currentLeftPos)
		{
			// The left arrow needs more than 25 units scrolled, and the right arrow more than 25
			// units of hidden width remaining; with 8 helpers, pitch 107 and offset -100 both are
			// on, since -100 < -25 and 3 * 107 - 100 = 221 > 25.
			bool preLeftButtonActive = currentLeftPos < -25 && mHelpers.Count > MaxHelpersShown;
			bool preRightButtonActive = (mHelpers.Count - MaxHelpersShown) * RealHelperSize + currentLeftPos > 25 && mHelpers.Count > MaxHelpersShown;
			if (mLeftButton.interactable != preLeftButtonActive)
			{
				mLeftButton.interactable = preLeftButtonActive;
			}

			if (mRightButton.interactable != preRightButtonActive)
			{
				mRightButton.interactable = preRightButtonActive;
			}
		}

		//This is done every frame. Releases numberOfItems helpers from beginning or end of the list (depending on the scroll direction) and acquires new ones
		public void AdjustCurrentHelpers(bool flushAllHelpers = false)
		{
			if (mBaseHelperRectTransform == null)
				mBaseHelperRectTransform = mBaseHelper.GetComponent<RectTransform>();

			float currentScrollContainerPos = mScrollContainer.transform.localPosition.x - mInitialScrollContainerPos;

			//helper buttons alownance
			SetupSideButtons(currentScrollContainerPos);

			// Counts whole slots scrolled past and backs off by the padding; offset -321 with
			// pitch 107 gives 3 - 2 = 1, so right = 1 + 5 + 4 + 1 = 11, capped at the helper
			// count.
			int leftHelpersNeeded = Mathf.FloorToInt(currentScrollContainerPos / (mBaseHelperRectTransform.sizeDelta.x + HelperSpacing ) * -1);
			leftHelpersNeeded -= HelperPadding;
			if (leftHelpersNeeded < 0) leftHelpersNeeded = 0;
			int rightHelpersNeeded = leftHelpersNeeded + MaxHelpersShown + HelperPadding * 2 + 1;
			if (rightHelpersNeeded > mHelpers.Count) rightHelpersNeeded = mHelpers.Count;

			// Keys are collected first because AcquiredHelpers cannot be changed while it is being
			// enumerated.
			List<int> helpersToRelease = new List<int>();

			//Get the list of helpers to release (i.e. the ones that are not between leftHelpersNeeded and rightHelpersNeeded)
			foreach (KeyValuePair<int, HelperItemView> kvp in AcquiredHelpers)
			{
				// Keeps keys from left to right inclusive; flushAllHelpers releases every acquired
				// view.
				if (kvp.Key < leftHelpersNeeded || kvp.Key > rightHelpersNeeded || flushAllHelpers)
				{
					helpersToRelease.Add(kvp.Key);
					// The second argument tells the pool whether the released view shows the
					// selected helper.
					mHelperPool.ReleaseHelper(kvp.Value, kvp.Value.CurrentHelper() == Presenter.Model.SelectedHelper);
				}
			}

			//Release them from the acquired helpers list
			foreach (int helperPosToRelease in helpersToRelease)
			{
				areHelpersDirty = true;
				AcquiredHelpers.Remove(helperPosToRelease);
				RefreshMaskWorkaround();
			}

			//Acquire new helpers
			for (int i = leftHelpersNeeded; i < rightHelpersNeeded; ++i)
			{
				//Check every helper that is required - each that is not there acquire
				if (!AcquiredHelpers.ContainsKey(i) && i < mHelpers.Count)
				{
					AcquireHelper(i);
					RefreshMaskWorkaround();
				}
			}
		}

		public void RefreshMaskWorkaround()
		{
			//Workaround to fix retina issues on mobiles
			mMask.showMaskGraphic = true;
			mMask.showMaskGraphic = false;
		}

		private void DestroyInvitableHelper()
		{
			// Removing an entry shifts later indices, so after the resize every acquired view is
			// flushed and positions are acquired again from the new list.
			this.mHelpers.Remove(HoLaunchController.InvitableFriend);
			HoLaunchController.InvitableFriend = null;

			this.ResizeScrollContainer();
			this.AdjustCurrentHelpers(true);
		}

		public void Update()
		{
			// Nothing moves until PopulateHelpers has filled the pool, since acquisition draws
			// views from it.
			if (mHelperPool.IsPoolFilled())
			{
				if (HoLaunchController.InvitableFriend != null && FriendAppInviteModel.HasAlreadyInvitedToday())
				{
					DestroyInvitableHelper();
				}
				else
				{
					AdjustCurrentHelpers();
				}

				// Each frame the remaining distance shrinks by DecelFactor, for example 100, 80,
				// 64, until it falls within one unit.
				float dist = mTargetScrollContainerPos - mScrollContainer.transform.localPosition.x;

				if (mMovesFromKeys)
				{
					// 1 to prevent endless movement
					if (dist > 1 || dist < -1)
					{
						dist *= DecelFactor;
						mScrollContainer.transform.localPosition = new Vector2(mTargetScrollContainerPos - dist, mScrollContainer.transform.localPosition.y);
					}
					else
					{
						mMovesFromKeys = false;
					}
				}

				// Runs once, on the first frame with a filled pool.
				if (isInitializing)
				{
					StartCoroutine(DoAppearAnimation());
					Presenter.OnReady();
					isInitializing = false;
				}
			}
		}

		/// <summary>
		/// Reveals the generic button first and then each acquired helper 0.15 seconds apart.
		/// </summary>
		private IEnumerator DoAppearAnimation()
		{
			yield return new WaitForSeconds(0.25f);
			mGenericHelperView.IsInitializing = false;

			yield return new WaitForSeconds(0.15f);

			// Iterates a copy because Update may acquire or release helpers between the yields.
			foreach (HelperItemView helper in new List<HelperItemView>(AcquiredHelpers.Values))
			{
				helper.IsInitializing = false;
				yield return new WaitForSeconds(0.15f);
			}
		}

		/// <summary>
		/// Snaps to slot boundaries; with initial 0, pitch 107 and current -150, the left target is
		/// -107 and the right -214, and a boundary closer than a fifth of a slot is skipped to the
		/// next one.
		/// </summary>
		public void ArrowClick(int direction)
		{
			MasterAudio.PlaySoundAndForget("ButtonClickSound", 1.0f);

			float currentPosition = mScrollContainer.transform.localPosition.x;
			float distanceFromOriginal = currentPosition - mInitialScrollContainerPos;
			float numOfItemsInDistance = distanceFromOriginal / RealHelperSize * -1;
			float logicalPositionTowardsLeft = Mathf.Floor(numOfItemsInDistance) * RealHelperSize * -1 + mInitialScrollContainerPos;
			float logicalPositionTowardsRight = logicalPositionTowardsLeft - RealHelperSize;

			if (logicalPositionTowardsLeft - mScrollContainer.transform.localPosition.x < RealHelperSize / 5)	//if closer to left than a fifth of helper size skip to the next one
				logicalPositionTowardsLeft += RealHelperSize;

			if (logicalPositionTowardsRight - mScrollContainer.transform.localPosition.x > -(RealHelperSize / 5))	//if closer to right than a fifth of helper size skip to the next one
				logicalPositionTowardsRight -= RealHelperSize;

			//clamp to min and max scroll container position
			logicalPositionTowardsLeft = Mathf.Min(logicalPositionTowardsLeft, mInitialScrollContainerPos);
			// The right limit leaves the last five helpers filling the window; with 8 helpers and
			// pitch 107 it is initial - 321.
			logicalPositionTowardsRight = Mathf.Max(logicalPositionTowardsRight, mInitialScrollContainerPos - (mHelpers.Count - MaxHelpersShown) * RealHelperSize);

			mMovesFromKeys = true;

			if (direction > 0)
				mTargetScrollContainerPos = logicalPositionTowardsRight;
			else
				mTargetScrollContainerPos = logicalPositionTowardsLeft;
		}

		private void HandleBeginDrag()
		{
			// Used to stop the "animation" when throwing the items from using the arrow keys
			mMovesFromKeys = false;
		}

		/// <summary>
		/// For the player or the generic helper, after informing the presenter, the pool, every
		/// acquired view and the generic view are deselected; other selections leave them
		/// unchanged.
		/// </summary>
		public void OnHelperSelected(Helper helper)
		{
			Presenter.HelperSelected(helper);

			if (helper != null && (helper.IsPlayer || helper.IsGeneric))
			{
				mHelperPool.DeselectIfNeeded();
				foreach (KeyValuePair<int, HelperItemView> kvp in AcquiredHelpers) kvp.Value.Deselect();

				mGenericHelperView.Deselect();
			}
		}

		public void OnInviteFriendClicked(Helper helper)
		{
			Presenter.InviteFriendClicked();
		}

		private void OnOSShareClicked(Helper helper)
		{
			Presenter.OnOSShareClicked(mOSSharePicture);
		}

		/// <summary>
		/// Guarded by mDisposed so the work runs once, while the base Dispose runs on every call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!mDisposed)
			{
				if (disposing)
				{
					if (mHelperItemModels != null)
					{
						foreach (KeyValuePair<HelperItemView, IHelperItemModel> kvp in mHelperItemModels)
						{
							kvp.Key.Dispose();
							kvp.Value.Dispose();
						}
						mHelperItemModels.Clear();
					}
					if (this.mGenericHelperView != null)
					{
						// The field is cleared before Dispose so any re-entry finds null and does
						// not dispose the view twice.
						IHelperItemView tempView = this.mGenericHelperView;
						this.mGenericHelperView = null;
						tempView.Dispose();
					}
					if (this.mInviteHelperView != null)
					{
						IHelperItemView tempView = this.mInviteHelperView;
						this.mInviteHelperView = null;
						tempView.Dispose();
					}
					if (this.mOSShareHelperView != null)
					{
						IHelperItemView tempView = this.mOSShareHelperView;
						this.mOSShareHelperView = null;
						tempView.Dispose();
					}
				}
				// Stopping coroutines ends the FlashAnimation cycle and any appear animation still
				// running.
				StopAllCoroutines();
				// Need to attach this lower to the GUIManager receives it
				if (mScrollRect != null)
				{
					(this.mScrollRect as HelperScrollRect).BeginDrag -= this.HandleBeginDrag;
				}

				if(mHelperItemModels != null)
				{
					mHelperItemModels = null;
				}

				mDisposed = true;
			}
			base.Dispose(disposing);
		}

		public void StartTutorialHighlight()
		{
			// Plays the pulsing outline used as the tutorial highlight.
			mHighlightAnimation.Play(TutorialAnimationName);
		}
	}
}
