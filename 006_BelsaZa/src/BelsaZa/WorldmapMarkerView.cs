/*
 * Displays one worldmap marker as a small state machine. Its state objects (locked, new, unlocked,
 * coming soon and an animated transition) receive the selection, current, zoom and progress
 * changes that the presenter forwards from the model. Moving to new, unlocked or coming soon plays
 * a transition animation the first time and records that in the saved user data, so later visits
 * switch straight to the final state. The view also builds up to four stacked friend photos, which
 * a button spreads into a 2 by 2 grid or gathers back with a timed move.
 */
using UnityEngine;
using System.Collections;
using System;
using DarkTonic.MasterAudio;
using Taldavex;
using UnityEngine.UI;
using System.Collections.Generic;
using CoreEngine.Loader;
using CoreEngine.Social;
using Taldavex.Requests.User;
using Taldavex.Server;
using Taldavex.Requests.Social.Friends.DataContainers;
using Taldavex.Net;

namespace BelsaZa
{
	[MockModel(typeof(MockWorldmapMarkerModel))]
	[GUI(typeof(WorldmapMarkerPresenter))]
	public class WorldmapMarkerView : GUIBaseView, IWorldmapMarkerView
	{

		[SerializeField]
		private WorldmapMarkerLocked mLockedState = null;
		[SerializeField]
		private WorldmapMarkerNew mNewState = null;
		[SerializeField]
		private WorldmapMarkerUnlocked mUnlockedState = null;
		[SerializeField]
		private WorldmapMarkerTransition mTransitionState = null;
		[SerializeField]
		private WorldmapMarkerComingSoon mComingSoonState = null;

		[SerializeField]
		private GameObject mMarkerNode = null;
		[SerializeField]
		private GameObject mCaseInfoPopupContainer = null;
		[SerializeField]
		private RawImage mFriendPhoto = null;
		[SerializeField]
		private GameObject mPhotoContainer = null;
		[SerializeField]
		private Button mShowMoreButton = null;
		[SerializeField]
		private Text mButtonText = null;

		private const string LockedToNewAnimName = "LockedToNewWorldmapMarker";
		private const string NewToUnlockedAnimName = "NewToUnlockedWorldMapMarker";
		private const string ComingSoonAnimName = "ComingSoonMarker";
		private const int PhotoRows = 2;
		private const int PhotoColumns = 2;
		private const float MoveTime = 0.5f;
		private const string TextMore = "+";
		private const string TextLess = "-";

		private bool mShowAllFriends = false;
		private float mStartTime = 0;

		private IWorldmapMarkerModel mModel = null;
		private ImageLoader mImageLoader;
		private List<GameObject> mPhotoList = new List<GameObject>();

		/// <summary>
		/// Starts as a null state object, so the first ChangeState has something to leave.
		/// </summary>
		private IWorldmapMarkerState mCurrentState = new WorldmapMarkerNull();
		/// <summary>
		/// Cleared while photos move and set again when a move coroutine ends, which blocks
		/// repeated clicks during the animation.
		/// </summary>
		private bool mCanClickOnPhotos = true;

		private WorldmapMarkerPresenter Presenter
		{
			get { return this.mPresenter as WorldmapMarkerPresenter; }
		}

		public override bool IsRoot
		{
			get { return true; }
		}

		public GameObject MarkerNode
		{
			get  { return this.mMarkerNode; }
			set  { this.mMarkerNode = value; }
		}

		public override string SortingLayerName
		{
			get { return "Default"; }
		}

		public GameObject CaseInfoPopupContainer
		{
			get { return this.mCaseInfoPopupContainer; }
		}

		public bool Closable
		{
			get { return this.Presenter.Closable; }
		}
		//

		public IWorldmapMarkerModel Model
		{
			get { return this.mModel; }
			set { this.mModel = value; }
		}

		public WorldmapMarkerPresenter.Status Status
		{
			// Only Locked, New and Unlocked switch the state here; other values leave the current
			// state unchanged.
			set
			{
				switch (value)
				{
				case WorldmapMarkerPresenter.Status.Locked  : this.ChangeState(this.mLockedState); break;
				case WorldmapMarkerPresenter.Status.New     : this.ChangeStateToNew(); break;
				case WorldmapMarkerPresenter.Status.Unlocked: this.ChangeStateToUnlocked(); break;
				}
			}
		}

		public void OnClicked()
		{
			this.Presenter.OnClicked();
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ButtonClickSound");
		}

		public void Close()
		{
			this.Presenter.Close();
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ButtonClickSound");
		}

		/// <summary>
		/// Leaves the old state before entering the new one. It then reapplies the presenter's
		/// current zoom, so the entered state matches it at once.
		/// </summary>
		public void ChangeState(WorldmapMarkerState newState)
		{
			this.mCurrentState.LeaveState(this);
			this.mCurrentState = newState;
			this.mCurrentState.EnterState(this);
			this.OnZoomChanged(this.Presenter.ZoomPower);
		}

		public void OnSelectedChanged(bool selected)
		{
			// Only deselection reaches the state; a true value is ignored.
			if (selected == false)
			{
				this.mCurrentState.OnDeselect();
			}
		}

		public void OnCurrentChanged(bool isCurrent)
		{
			this.mCurrentState.OnCurrentChanged(isCurrent);
		}

		public void OnZoomChanged(float zoomPower)
		{
			this.mCurrentState.OnZoomChanged(zoomPower);
		}

		public void OnDownloadProgressChanged(float progress)
		{
			this.mCurrentState.OnDownloadProgressChanged(progress);
		}

		private void ChangeStateToNew()
		{
			SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();

			// The saved flag makes the locked-to-new animation play once per case name. The first
			// call runs the transition and saves the flag, and later calls go directly to the new
			// state.
			if (!userData.GetCaseData(Model.Name).LockedToNewCaseAnimationViewed.Get())
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("WORLD_MAP_SERPENT_END");

				this.mTransitionState.SetTranstion(this, this.mLockedState, this.mNewState, WorldmapMarkerView.LockedToNewAnimName);
				this.ChangeState(this.mTransitionState);

				userData.GetCaseData(Model.Name).LockedToNewCaseAnimationViewed.Value = true;
                TaldavexSingleton.Context.Save(false);
			}
			else
			{
				this.ChangeState(this.mNewState);
			}
		}

		private void ChangeStateToUnlocked()
		{
			SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();

			// Same once-only pattern with its own saved flag, animating from the new state to the
			// unlocked state.
			if (!userData.GetCaseData(Model.Name).UnlockCaseAnimationViewed.Get())
			{
				this.mTransitionState.SetTranstion(this, this.mNewState, this.mUnlockedState, WorldmapMarkerView.NewToUnlockedAnimName);
				this.ChangeState(this.mTransitionState);

				userData.GetCaseData(Model.Name).UnlockCaseAnimationViewed.Value = true;
                TaldavexSingleton.Context.Save(false);
			}
			else
			{
				this.ChangeState(this.mUnlockedState);
			}
		}

		public void ChangeStateToComingSoon()
		{
			SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();

			// Uses the user-wide IsLastCase flag instead of per-case data, and passes the coming
			// soon state as both ends of the transition.
			if (!userData.IsLastCase.Get())
			{
				this.mTransitionState.SetTranstion(this, this.mComingSoonState, this.mComingSoonState, WorldmapMarkerView.ComingSoonAnimName);
				this.ChangeState(this.mTransitionState);

				userData.IsLastCase.Value = true;
                TaldavexSingleton.Context.Save(false);
			}
			else
			{
				this.ChangeState(this.mComingSoonState);
			}
		}


		public void InitFriendProgression()
		{
			// Nothing is built when no friend is at this case or when the current navigation task
			// is a JumpToSceneData.
			if (Model.FriendsAtCase.Count < 1 || NavigationController.CurrentTaskData is JumpToSceneData)
				return;

			// Builds at most PhotoColumns times PhotoRows photos. With 6 friends, Min(3, 5) gives
			// 3, so indices 3 down to 0 make four photos; with 1 friend only index 0 is made.
			int totalPicturesToGenerate = Mathf.Min(WorldmapMarkerView.PhotoColumns * WorldmapMarkerView.PhotoRows - 1, Model.FriendsAtCase.Count - 1);

			for (int iterator = totalPicturesToGenerate; iterator >= 0; iterator--)
			{
				this.InitFriendPicture(Model.FriendsAtCase[iterator]);
			}

			// Pictures were added from the last index down, so reversing puts mPhotoList in the
			// same order as FriendsAtCase. Only the first photo starts visible.
			mPhotoList.Reverse();
			mPhotoList[0].SetActive(true);

			if (Model.FriendsAtCase.Count > 1)
			{
				mShowMoreButton.transform.SetAsLastSibling();
				mShowMoreButton.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Each photo is a hidden copy of the template image, placed at the container origin. The
		/// picture is downloaded only when logged in to Facebook or GameCenter and the user is not
		/// a silhouette; otherwise the copy keeps the template's image.
		/// </summary>
		private void InitFriendPicture(UserDetail userDetail)
		{
			GameObject picture = (GameObject)GameObject.Instantiate(this.mFriendPhoto.gameObject);
			picture.transform.SetParent(this.mPhotoContainer.transform, false);
			picture.transform.localPosition = Vector3.zero;
			picture.SetActive(false);

			if (SocialController.IsLoggedIn(SocialNetwork.Facebook) || SocialController.IsLoggedIn(SocialNetwork.GameCenter))
			{
				if (!userDetail.IsSilhouhette)
				{
					mImageLoader = new ImageLoader(userDetail.PictureCache);
					mImageLoader.LoadAsync(userDetail.PictureUrl, new SimpleRawImageDownloadCallback(picture.GetComponent<RawImage>()));
				}
			}

			mPhotoList.Add(picture);
		}

		/// <summary>
		/// Places photos on a grid in half-container steps by index. With PhotoColumns 2, index 1
		/// goes to (width/2, 0), index 2 to (0, -height/2) and index 3 to (width/2, -height/2).
		/// </summary>
		private Vector3 GetPhotoPosition(int index)
		{
			RectTransform rectTransform = (RectTransform)this.mPhotoContainer.transform;
			float xPos = rectTransform.rect.width / 2 * (index % PhotoColumns);
			float yPos = -rectTransform.rect.height / 2 * (index / PhotoColumns);

			return new Vector3(xPos, yPos, 0);
		}

		/// <summary>
		/// Toggles between stacked and spread photos. mStartTime is shared by every move coroutine,
		/// so all photos animate in step.
		/// </summary>
		public void OnClickPhoto()
		{
			if (!mCanClickOnPhotos)
				return;
			
			mCanClickOnPhotos = false;

			mStartTime = Time.time;

			MasterAudio.PlaySoundAndForget("ButtonClickSound");

			if (mShowAllFriends)
			{
				mShowAllFriends = false;
				mButtonText.text = TextMore;
				mPhotoList.ForEach(item => StartCoroutine(this.MovePhotos(item, Vector3.zero, true)));
			}
			else
			{
				mShowAllFriends = true;
				mButtonText.text = TextLess;
				mPhotoList.ForEach(item => StartCoroutine(this.MovePhotos(item, GetPhotoPosition(mPhotoList.FindIndex(go => go == item)), false)));
			}
		}

		private IEnumerator MovePhotos(GameObject photo, Vector3 destination, bool isClosing)
		{
			// The first photo stays visible when stacked; the others are shown before spreading
			// and hidden after gathering.
			if (!isClosing && photo != mPhotoList[0])
			{
				photo.SetActive(true);
			}

			// Progress is the time elapsed since mStartTime divided by MoveTime, so a move lasts
			// about half a second. Each frame lerps from the current position, and the loop ends
			// by snapping to the destination.
			float progress = (Time.time - mStartTime) / MoveTime;
			RectTransform source = (RectTransform)photo.transform;

			while (progress < 1)
			{
				progress = (Time.time - mStartTime) / MoveTime;
				float newX = Mathf.Lerp(source.localPosition.x, destination.x, progress);
				float newY = Mathf.Lerp(source.localPosition.y, destination.y, progress);
				source.localPosition = new Vector3(newX, newY, 0);
				yield return new WaitForSeconds(0);
			}

			source.localPosition = destination;
			if (isClosing && photo != mPhotoList[0])
			{
				photo.SetActive(false);
			}

			mCanClickOnPhotos = true;

			yield return null;
		}

		/// <summary>
		/// Hiding blocks photo clicks and hides the more button when there are several photos. It
		/// also gathers spread photos back to the stack with the same timed move.
		/// </summary>
		public void ChangePhotoVisibility(bool hidden)
		{
			mCanClickOnPhotos = !hidden;
			
			if(mPhotoList.Count > 1)
			{
				mShowMoreButton.gameObject.SetActive(!hidden);
			}
			// If transition is starting cause we switch to comingsoon state, maybe close friend popup
			if(mShowAllFriends && hidden)
			{
				mStartTime = Time.time;
				mShowAllFriends = false;
				mButtonText.text = TextMore;
				for (int iterator = 0; iterator < mPhotoList.Count; iterator++)
				{
					if (mPhotoList[iterator] != null)
					{
						StartCoroutine(this.MovePhotos(mPhotoList[iterator], Vector3.zero, true));
					}
				}
			}
		}
	}
}
