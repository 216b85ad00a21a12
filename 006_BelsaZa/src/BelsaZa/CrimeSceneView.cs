/*
 * Builds and drives the nine-slot thumbnail grid of a crime scene. InitializeHoThumbnails, called
 * by the presenter, puts one prefab per scene into the container for its position and wires its
 * play, select and transition events back to the presenter. Later model events reach
 * ChangeThumbnailType, HOAvailabilityChanged and CheatUnlockExoticHO, which find the thumbnail by
 * position. ComputeHoScores picks the unlocked, unmastered thumbnail closest to its next star, and
 * TriggerNextStepFeedback selects it. Only one thumbnail is selected at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Taldavex;

using UnityEngine;
using UnityEngine.UI;

using SaveData;

namespace BelsaZa
{
	[GUIAttribute(typeof(CrimeScenePresenter))]
	public sealed class CrimeSceneView : GUIBaseView, ICrimeSceneView
	{
		private const string PulseAnimName = "pulse";

		[SerializeField] private List<CanvasRenderer> mThumbnailContainers;
		[SerializeField] private GridLayoutGroup mThumbnailsLayoutGroup;
        [SerializeField] private GameObject mWhiteThumbnail;
		[SerializeField] private GameObject mBlackThumbnail;
		[SerializeField] private GameObject mLKWhiteThumbnail;
		[SerializeField] private GameObject mLKBlackThumbnail;
		[SerializeField] private GameObject mLKExplosion;
		[SerializeField] private GameObject mExplosion;
		[SerializeField] private Transform[] mTapes;

		/// <summary>
		/// Indexed by grid position 0 to 8. Slots with no scene stay null, so loops over it skip
		/// nulls.
		/// </summary>
		private Thumbnail[] mThumbnails = new Thumbnail[9];

		public Action mThumbnailAnimToPlay = () => {};

		private Thumbnail mLowestScoreHo = null;
		private List<Thumbnail> mUnCompleteHo = new List<Thumbnail>(9);
		public bool IsReady = false;

		private Action _OnThumbnailSelected = () => {};
		public event Action OnThumbnailSelected
		{
			add { _OnThumbnailSelected += value; }
			remove { _OnThumbnailSelected -= value; }
		}

		private event Action _OnDeselectAll = () => {};
		public event Action OnDeselectAll
		{
			add { _OnDeselectAll += value; }
			remove { _OnDeselectAll -= value; }
		}

		private CrimeScenePresenter Presenter
		{
			get { return mPresenter as CrimeScenePresenter; }
		}

		public override bool IsRoot
		{
			get { return true; }
		}

		public void Start()
		{
			GetComponent<Canvas>().worldCamera = Camera.main;
		}

		public void PlayThumbnailAnimAndReady()
		{
			mThumbnailAnimToPlay();
			IsReady = true;
		}

		/// <summary>
		/// Returns false for an empty slot or a thumbnail already in UnlockedThumbnail state, which
		/// includes subclasses such as MasterizedThumbnail. Otherwise the thumbnail's data is cast
		/// to HiddenObjectExoticSceneData and checked against the star costs.
		/// </summary>
		private bool ExoticHoIsAvailable(Thumbnail thumb)
		{
			if(thumb == null)
			{
				return false;
			}

			return !(thumb.State is UnlockedThumbnail) && Presenter.IsHiddenObjectExoticAvailable((HiddenObjectExoticSceneData) thumb.HOData);
		}

		/// <summary>
		/// Registers cheat actions under fixed keys, and OnDisable removes them by the same keys.
		/// The add-star action always targets slot 0.
		/// </summary>
		public void OnEnable()
		{
			CheatMenu.AddAction ("csAddStar", "Add 0.5 star", KeyCode.I, () =>
			{
				mThumbnails [0].AddStar (0.5f);
			});

			CheatMenu.AddAction("csUnlockAll", "Unlock all", KeyCode.Keypad0, () =>
			{
				for(int i = 0; i < 9; ++i)
				{						
					Presenter.CheatUnlockHO(i);
				}

				CheatMenu.Close();
			});

			CheatMenu.AddAction("csMasterAll", "Master all Ho", KeyCode.M, () =>
			{
				for(int i = 0; i < 9; ++i)
				{
					Presenter.CheatMasterHO(i);
				}
			});
		}

		public void OnDisable()
		{
			CheatMenu.RemoveItem("csAddStar");
			CheatMenu.RemoveItem("csUnlockAll");
			CheatMenu.RemoveItem("csMasterAll");
		}

		/// <summary>
		/// Each entry is cast to HiddenObjectSceneData for the exotic check. For an exotic scene,
		/// once FTUEUtils.IsFtueCompleted is true, a second thumbnail is built from a
		/// HiddenObjectExoticSceneData at its own position. Scores are computed only after all
		/// thumbnails exist.
		/// </summary>
		public void InitializeHoThumbnails(HashSet<TaskData> hiddenObjectsData)
		{
			foreach(TaskData data in hiddenObjectsData)
			{
				int position = GetPositionOfHo(data);
				CreateHoThumbnail(data.TaskName, data, position, Presenter.IsHiddenObjectAvailable(data));

				HiddenObjectSceneData ho = (HiddenObjectSceneData) data;
				if(ho.IsExotic && FTUEUtils.IsFtueCompleted)
				{
	                   HiddenObjectExoticSceneData exo = new HiddenObjectExoticSceneData(ho.HiddenObjectScene);
					   CreateHoThumbnail(exo.TaskName, exo, exo.Position, Presenter.IsHiddenObjectExoticAvailable(exo));
				}
			}

			ComputeHoScores();

			StartCoroutine(DisableLayoutGroup());
		}

		/// <summary>
		/// Waits for the end of the frame so the grid layout places the new thumbnails once, then
		/// disables the layout so they keep those positions.
		/// </summary>
		private IEnumerator DisableLayoutGroup()
		{
			yield return new WaitForEndOfFrame();
			mThumbnailsLayoutGroup.enabled = false;
		}

		/// <summary>
		/// Positions below 6 use the regular prefabs and positions 6 to 8 use the LK prefabs,
		/// chosen by task side. Example: a Black-side task at position 7 gets mLKBlackThumbnail.
		/// The anchors and zero offsets stretch the thumbnail over its container. It starts locked
		/// when isAvailable is false and uses the tape at the same index.
		/// </summary>
		private void CreateHoThumbnail(string name, TaskData hoData, int position, bool isAvailable)
		{
			CanvasRenderer container = mThumbnailContainers[position];
			GameObject thumbObj = null;

			if(hoData.TaskSide == TaskData.Side.Black)
			{
				if(position < 6)
				{
					thumbObj = Instantiate(mBlackThumbnail);
				}
				else
				{
					thumbObj = Instantiate(mLKBlackThumbnail);
				}
			}
			else
			{
				if(position < 6)
				{
					thumbObj = Instantiate(mWhiteThumbnail);
				}
				else
				{
					thumbObj = Instantiate(mLKWhiteThumbnail);
				}
			}

			thumbObj.SetActive(true);
			
			Thumbnail thumbnail = thumbObj.GetComponent<Thumbnail>();

			thumbObj.transform.SetParent(container.transform, false);

			RectTransform rectTransform = thumbObj.GetComponent<RectTransform>();
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;

			HiddenObjectData saveData = TaldavexSingleton.Context.CurrentUser.Value.GetHiddenObjectData(name);
			thumbnail.Init(!isAvailable, saveData, hoData, new List<TaskData>() { hoData }, this, mTapes[position]);

			thumbnail.OnPlayClicked += (IList<TaskData> tasks, bool isMastered) =>
			{
				Presenter.LaunchHiddenObjectScene(tasks, isMastered);
			};

			thumbnail.OnSelected += OnSelected;
			// The closure captures position, so the model learns which slot finished its
			// transition.
			thumbnail.OnTransitionComplete += () =>
			{
				Presenter.OnHoStateChange(position);
			};

			mThumbnails[position] = thumbnail;
		}

		public void ChangeThumbnailType(TaskData hoData, IList<TaskData> tasksList)
		{
			Thumbnail hoThumb = mThumbnails[GetPositionOfHo(hoData)];
			hoThumb.ChangeType(hoData);
			hoThumb.mTasksList = tasksList;
		}

		public void HOAvailabilityChanged(TaskData ho)
		{
			Thumbnail hoThumb = mThumbnails[GetPositionOfHo(ho)];
			hoThumb.Unlock();
		}

		/// <summary>
		/// Returns -1 for task types other than HiddenObject and HiddenClue, and callers then index
		/// the array with that value.
		/// </summary>
		private int GetPositionOfHo(TaskData ho)
		{
			int position = -1;
			if(ho.Type == TaskData.TaskType.HiddenObject)
			{
				position = ((HiddenObjectSceneData) ho).Position;
			}
			else if(ho.Type == TaskData.TaskType.HiddenClue)
			{
				position = ((HiddenCluesData) ho).Position;
			}
			return position;
		}

		/// <summary>
		/// The one explosion object of the chosen kind is moved into the target container and
		/// triggered there. LK unlocks also shake the camera.
		/// </summary>
		public void DoUnlockAnimation(int position, bool isLK = false)
		{
			CanvasRenderer container = mThumbnailContainers[position];

			GameObject explosion = null;
			if(isLK)
			{
				explosion = mLKExplosion;
			}
			else
			{
				explosion = mExplosion;
			}

			explosion.transform.SetParent(container.transform, false);
			RectTransform rectTransform = explosion.GetComponent<RectTransform>();
			rectTransform.localPosition = new Vector2(1f, 16f);

			explosion.SetActive(true);

			Animator anim = explosion.GetComponent<Animator>();
			anim.SetTrigger("Explode");

			if(isLK)
			{
				ShakeCamera();
			}
		}

		/// <summary>
		/// Sets the main camera animator's Shake flag; StopShaking clears it 1.25 seconds later.
		/// </summary>
		private void ShakeCamera()
		{
			Animator anim = Camera.main.GetComponent<Animator>();
			anim.SetBool("Shake", true);

			StartCoroutine(StopShaking());
		}

		private IEnumerator StopShaking()
		{
			yield return new WaitForSeconds(1.25f);

			Animator anim = Camera.main.GetComponent<Animator>();
			anim.SetBool("Shake", false);
		}

		/// <summary>
		/// OnDeselectAll listeners are told first, then every other thumbnail is deselected, and
		/// only then is OnThumbnailSelected raised, so listeners see the final selection.
		/// </summary>
		private void OnSelected(Thumbnail selectedThumbnail)
		{
			// Deselect all previously selected elements
			_OnDeselectAll();

			foreach(Thumbnail thumb in mThumbnails)
			{
				if(thumb != null && thumb != selectedThumbnail)
				{
					thumb.OnDeselect();
				}
			}

			_OnThumbnailSelected();
		}

		public void DeselectAllThumbnails()
		{
			//If we're still playing FTUE, don't deselect anything
			if(!FTUEUtils.IsFtueCompleted)
			{
				return;
			}

			foreach(Thumbnail thumb in mThumbnails)
			{
				if(thumb != null)
				{
					thumb.OnDeselect();
				}
			}
		}

		public void DeselectAll(string destination)
		{
			// Only the destinations "CrimeSceneView" and "all" reach this grid.
			if (destination == "CrimeSceneView" || destination == "all")
				DeselectAllThumbnails();
		}

		/// <summary>
		/// Indexes the array directly by position, so that slot must hold a thumbnail.
		/// </summary>
		public void CheatUnlockExoticHO(int index)
		{
			Thumbnail thumb = mThumbnails[index];
			thumb.Unlock();
		}

		public void UnlockAllThumbnailStartButtons()
		{
			foreach(Thumbnail thumb in mThumbnails)
			{
				if(thumb != null && thumb.State is UnlockedThumbnail)
				{
					(thumb.State as UnlockedThumbnail).LockStartButton = false;
				}

			}
		}

		public bool CanNextStepFeedbackBePlayed()
		{
			return (mUnCompleteHo.Count != 0 && mLowestScoreHo != null);
		}

		/// <summary>
		/// Locked and mastered thumbnails are skipped. The strict greater-than keeps the first of
		/// equal scores. Example: unlocked slots needing 3, 1 and 1 make the second one the lowest,
		/// and all three go into mUnCompleteHo.
		/// </summary>
		public void ComputeHoScores()
		{
			mLowestScoreHo = null;
			mUnCompleteHo.Clear();

			foreach(Thumbnail thumb in mThumbnails)
			{
				if(thumb == null || thumb.IsLocked)
				{
					continue;
				}

				if(!thumb.IsMasterized())
				{
					if(mLowestScoreHo == null ||  mLowestScoreHo.GetHoAutoSelectScoreNeededForNextStar() > thumb.GetHoAutoSelectScoreNeededForNextStar())
					{
						mLowestScoreHo = thumb;
					}
					mUnCompleteHo.Add(thumb);
				}
			}
		}

		public void StopAllNextStepFeedback()
		{
			DeselectAllThumbnails();
		}

		/// <summary>
		/// Does nothing when there is no candidate or the candidate is already selected.
		/// </summary>
		public void TriggerNextStepFeedback()
		{
			if(mLowestScoreHo == null || mLowestScoreHo.IsSelected)
			{
				return;
			}
			mLowestScoreHo.SelectThumbnail(true);
		}

		public Thumbnail GetThumbnail(int order)
		{
			return mThumbnails[order];
		}

		private bool mDisposed = false;
		/// <summary>
		/// Each thumbnail is disposed and its GameObject destroyed before the array is dropped.
		/// mDisposed keeps this from running twice.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!mDisposed)
			{
				if (mThumbnails != null)
				{
					foreach (Thumbnail it in mThumbnails)
					{
						if (it != null)
						{
							it.Dispose();
							Destroy(it.gameObject);
						}
					}

					mThumbnails = null;
				}

				if (mUnCompleteHo != null)
				{
					mUnCompleteHo.Clear();
					mUnCompleteHo = null;
				}

				mLowestScoreHo = null;
				mThumbnailAnimToPlay = null;
				_OnThumbnailSelected = null;

				mDisposed = true;
			}

			base.Dispose(disposing);
		}
	}
}
