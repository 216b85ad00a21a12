/*
 * A persistent singleton that owns the loading model and exposes it through static members. Each
 * member checks that an instance exists, and for model calls that a Model exists; otherwise it
 * does nothing or returns a default (depth 0, ready true, type Fade). Awake builds the transition
 * table and creates the LoadingModel, handing it ShowUI to open the loading view. Before a scene
 * change, SetupNextLoadingScreen picks mNextLoadingType from the task kind, the case flow or the
 * table. A type pinned by ForceSpecificLoading overrides this until ShowUI opens a view. It also
 * keeps the list of tip indices.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CoreEngine;
using BelsaZa;
using Taldavex.Promise;
using AppCore;

public class LoadingController : CoreEngine.PersistentRAIISingleton<LoadingController>
{
	public enum LoadingScreenType
	{
		Default,
		HoLaunchWhite,
		HoLaunchBlack,
		GeneralWhite,
		GeneralBlack,
		ToKill,
		FromKill,
		Fade,
		DialogWhite,
		DialogBlack,
		MinigameWhite,
		MinigameBlack,
		Generic,
		CaseTitle,
		LKCaseTitle,
        HoClueWhite,
        HoClueBlack,
        ToBeContinued,
		Count
	}

	public class Transition
	{
		public Scenes from;
		public Scenes to;
		public TaskData.Side side;

		public Transition(Scenes from, Scenes to, TaskData.Side side)
		{
			this.from = from;
			this.to = to;
			this.side = side;
		}

		public override int GetHashCode()
		{
			// Equal transitions have the same three field values and so the same sum; unequal ones
			// may also share a sum, which Equals then separates.
			return from.GetHashCode() + to.GetHashCode() + side.GetHashCode();
		}

		/// <summary>
		/// Compares the three fields by their string form; null or an object that is not a
		/// Transition is never equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			Transition other = obj as Transition;
			if (other == null)
				return false;
			else
				return other.from.ToString() == from.ToString() && other.to.ToString() == to.ToString() && other.side.ToString() == side.ToString();
		}
	}

	/// <summary>
	/// Set by ForceSpecificLoading and cleared in ShowUI; while true, SetupNextLoadingScreenImpl
	/// leaves mNextLoadingType alone.
	/// </summary>
	private bool mForceSpecificLoading;
	private LoadingScreenType mNextLoadingType = LoadingScreenType.Fade;
	/// <summary>
	/// Set only in AssignNextLoading, so kill dialogs, hidden-object launches and minigame launches
	/// leave the previous value in place.
	/// </summary>
	private Transition mLastTransition;

	private System.Action mChangeTips = () => { };
	private System.Action mToggleTips = () => { };

	private Dictionary<Transition, LoadingScreenType> mLoadingScreenSetup = new Dictionary<Transition, LoadingScreenType>();

	private bool mMusicShouldWaitAfterFading;

	/// <summary>
	/// Static, so it is shared by all instances and FillTipsIndexArray keeps appending to the same
	/// list.
	/// </summary>
	private static List<int> mTipsToGive = new List<int>();
	private Action<Scenes> mOnNextScene = (a) => { };

	#region UI events
	public static event Action BeginLoadEvent
	{
		add
		{
			// A subscription made while there is no instance or Model is dropped, not stored, so
			// handlers must attach after Awake has created the Model.
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.BeginLoadEvent += value;
		}

		remove
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.BeginLoadEvent -= value;
		}
	}

	public static event Action EndLoadEvent
	{
		add
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.EndLoadEvent += value;
		}

		remove
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.EndLoadEvent -= value;
		}
	}

	public static event Action ShowLoadEvent
	{
		add
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.ShowLoadEvent += value;
		}

		remove
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.ShowLoadEvent -= value;
		}
	}

	public static event Action HideLoadEvent
	{
		add
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.HideLoadEvent += value;
		}

		remove
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.HideLoadEvent -= value;
		}
	}

	public static event Action EndFadeEvent
	{
		add
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.EndFadeEvent += value;
		}

		remove
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				RAIISingleton<LoadingController>.Instance.Model.EndFadeEvent -= value;
		}
	}

	public static event Action<Scenes> OnNextScene
	{
		add
		{
			// mOnNextScene lives on the controller itself, so this event needs only an instance,
			// not a Model.
			if (RAIISingleton.HasInstance)
				RAIISingleton<LoadingController>.Instance.mOnNextScene += value;
		}

		remove
		{
			if (RAIISingleton.HasInstance)
				RAIISingleton<LoadingController>.Instance.mOnNextScene -= value;
		}
	}
	#endregion

	public static System.Action ChangeTips
	{
		get
		{
			// Without an instance the getter returns a new no-op action and the setter discards
			// the value.
			if (RAIISingleton.HasInstance)
				return RAIISingleton<LoadingController>.Instance.mChangeTips;
			else
				return () => { };
		}
		set
		{
			if (RAIISingleton.HasInstance)
				RAIISingleton<LoadingController>.Instance.mChangeTips = value;
		}
	}

	public static System.Action ToggleTips
	{
		get
		{
			if (RAIISingleton.HasInstance)
				return RAIISingleton<LoadingController>.Instance.mToggleTips;
			else
				return () => { };
		}
		set
		{
			if (RAIISingleton.HasInstance)
				RAIISingleton<LoadingController>.Instance.mToggleTips = value;
		}
	}

	public static Transition LastTransition
	{
		get
		{
			if (RAIISingleton.HasInstance)
				return RAIISingleton<LoadingController>.Instance.mLastTransition;
			else
				return null;
		}
	}

	/// <summary>
	/// Created in Awake; the static members treat null as having no loading system.
	/// </summary>
	private BelsaZa.ILoadingModel Model { get; set; }

	public static LoadingScreenType NextLoadingType
	{
		get
		{
			if (RAIISingleton.HasInstance)
				return RAIISingleton<LoadingController>.Instance.mNextLoadingType;
			else
				return LoadingScreenType.Fade;
		}

		set
		{
			if (RAIISingleton.HasInstance)
				RAIISingleton<LoadingController>.Instance.mNextLoadingType = value;
		}
	}

	public static bool MusicShouldWaitAfterFading
	{
		get
		{
			if (RAIISingleton.HasInstance)
				return RAIISingleton<LoadingController>.Instance.mMusicShouldWaitAfterFading;
			else
				return false;
		}

		set
		{
			if (RAIISingleton.HasInstance)
				RAIISingleton<LoadingController>.Instance.mMusicShouldWaitAfterFading = value;
		}
	}

	public static bool IsLoading
	{
		get
		{
			// True from the first Begin until the End that brings the model's depth back to zero.
			return CallDepth != 0;
		}
	}

	public static int CallDepth
	{
		get
		{
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				return RAIISingleton<LoadingController>.Instance.Model.CallDepth;
			else
				return 0;
		}
	}

	public static bool IsReady
	{
		get
		{
			// Without an instance or Model this reports true, while CallDepth reports 0.
			if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
				return RAIISingleton<LoadingController>.Instance.Model.IsReady;
			else
				return true;
		}
	}

	public static List<int> TipsToGive
	{
		get
		{
			return mTipsToGive;
		}
	}

	public static int Begin()
	{
		if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
		{
			RAIISingleton<LoadingController>.Instance.Model.Begin();
		}

		// Returns the depth after the call, for example 1 after the outermost Begin, or 0 when
		// there is no Model.
		return CallDepth;
	}

	public static int Begin(System.Action onReady)
	{
		if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
		{
			RAIISingleton<LoadingController>.Instance.Model.Begin(onReady);
		}

		return CallDepth;
	}

	public static IPromise<int> BeginPromise()
	{
		Deferred<int> deferred = new Deferred<int>();
		// The lambda reads beginDepth when onReady runs. If readiness comes later, it holds the
		// depth Begin returned. If the model was already ready, onReady runs inside Begin and sees
		// 0. With no instance or Model, onReady is never called and the promise stays pending.
		int beginDepth = 0;
		beginDepth = Begin(
			() => 
		{
			deferred.Resolve(beginDepth);
		});

		return deferred;
	}

	public static int End()
	{
		if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
		{
			RAIISingleton<LoadingController>.Instance.Model.End();
		}

		return CallDepth;
	}

	public static int End(System.Action onDone)
	{
		if (RAIISingleton.HasInstance && RAIISingleton<LoadingController>.Instance.Model != null)
		{
			RAIISingleton<LoadingController>.Instance.Model.End(onDone);
		}

		return CallDepth;
	}

	public static IPromise<int> EndPromise()
	{
		Deferred<int> deferred = new Deferred<int>();
		int endDepth = 0;
		// Resolves on HideLoadEvent, not EndLoadEvent; when this End brings the depth to zero with
		// no view open, HideLoadEvent fires inside End and the lambda sees endDepth still 0.
		endDepth = End(
			() => 
		{
			deferred.Resolve(endDepth);
		});

		return deferred;
	}

	public static void FillTipsIndexArray()
	{
        int tipCount;
        // A missing or non-numeric TIP_COUNT leaves tipCount at 0, so nothing is added.
        int.TryParse(LocalizationManager.GetLocal("TIP_COUNT"), out tipCount);
		// Indices run from 1 to tipCount inclusive, and each is kept only if its TIP_n key
		// localizes to something other than "No localization"; the list is not cleared first, so a
		// second call adds the same indices again.
		for (int i = 1; i <= tipCount; i++)
		{
			if (!mTipsBlacklist.Contains(i) &&
                LocalizationManager.GetLocal(string.Format("TIP_{0}", i)) != "No localization")
			{
				mTipsToGive.Add(i);
			}
		}
	}

	private static List<int> mTipsBlacklist
	{
		get
		{
			// Builds a new empty list on every read, so no index is excluded.
			return new List<int>();
		}
	}

	public override void Awake()
	{
		base.Awake();

		SetupLoadingScreen();

		System.Func<bool> canShowLoadingFunc = () => LoadingPresenter.CanShowLoading;
		// The model calls this function at each outermost Begin, so the bundle state is checked
		// then, not once here.
		Model = new BelsaZa.LoadingModel(ShowUI, canShowLoadingFunc);
	}

	private static IPromise<BelsaZa.ILoadingView> ShowUI(ILoadingModel model)
	{
		return BelsaZa.GUIManager.ShowUI<BelsaZa.LoadingView>(model, () => { }).Then(
			(view) => 
			{
				if (RAIISingleton.HasInstance)
				{
					// Releases a forced type once a loading view has opened, so the next
					// SetupNextLoadingScreen picks by task and table again.
					RAIISingleton<LoadingController>.Instance.mForceSpecificLoading = false;
				}

				return view as BelsaZa.ILoadingView;
			});
	}

	public static void SetupNextLoadingScreen(Scenes from, Scenes to, TaskData task)
	{
		if (RAIISingleton.HasInstance)
		{
			RAIISingleton<LoadingController>.Instance.SetupNextLoadingScreenImpl(from, to, task);
		}
	}

	private void SetupNextLoadingScreenImpl(Scenes from, Scenes to, TaskData task)
	{
		// A forced type wins, and this early return also skips mOnNextScene.
		if (mForceSpecificLoading)
		{
			return;
		}

		if (task != null && task is DialogData)
		{
			// Kill dialogs bypass the table: FromKill when leaving the dialog scene, Fade
			// otherwise.
			if (task is KillDialogData)
			{
				if (from == Scenes.DialogScene)
				{
					mNextLoadingType = LoadingScreenType.FromKill;
				}
				else
				{
					mNextLoadingType = LoadingScreenType.Fade;
				}
			}
			else
			{
				AssignNextLoading(from, to, task.TaskSide);
			}
		}
		else if (task != null && task is HoLaunchTask)
		{
            AssignHoLoadings();
		}
        else if (task != null && task is MinigameLaunchTask)
        {
            mNextLoadingType = LoadingScreenType.Fade;
        }
		else //if there is no task, it is just a switch between both scenes
		{
			TaskData.Side side = TaskData.Side.Unspecified;
			if (task == null)
			{
				// With no task, the side of the last task recorded by NavigationController is
				// used.
				side = NavigationController.LastTaskSide;
			}
			else 
			{
				side = task.TaskSide;
			}
			// Example: no task, HiddenObjectScene to CaseScene with last side Black gives
			// GeneralBlack from the exact entry.
			AssignNextLoading(from, to, side);
		}

		// Raised with the target scene on every path except the forced one.
		mOnNextScene(to);
	}

	private void AssignNextLoading(Scenes from, Scenes to, TaskData.Side taskSide)
	{
		mLastTransition = new Transition(from, to, taskSide);
		// Fallback key with AnyScene as source, tried only when the exact from, to and side key is
		// absent.
		Transition anyTransition = new Transition(Scenes.AnyScene, to, taskSide);

		// Example: CaseScene to HiddenObjectScene on White has no exact entry, so the AnyScene
		// entry gives HoLaunchWhite; CaseScene to MainMenu matches neither and gives Fade.
		if (mLoadingScreenSetup.ContainsKey(mLastTransition))
		{
			mNextLoadingType = mLoadingScreenSetup[mLastTransition];
		}
		else if (mLoadingScreenSetup.ContainsKey(anyTransition))
		{
			mNextLoadingType = mLoadingScreenSetup[anyTransition];
		}
		else
		{
			mNextLoadingType = LoadingScreenType.Fade;
		}

	}

    private void AssignHoLoadings()
    {
        // Hidden-object launches ignore the table and pick from the current case flow: a new clue
        // gets the clue screens, otherwise the launch screens.
        if (CaseFlowContext.Current.IsNewClue)
        {
            SetAsHoNewClue();
        }
        else
        {
            SetAsHOGrind();
        }
    }

    private void SetAsHoNewClue()
    {
        // Any side other than Black, including Unspecified, gets the White screen; SetAsHOGrind
        // applies the same rule.
        if(CaseFlowContext.Current.Side == TaskData.Side.Black)
        {
            mNextLoadingType = LoadingScreenType.HoClueBlack;
        }
        else
        {
            mNextLoadingType = LoadingScreenType.HoClueWhite;
        }
    }

    private void SetAsHOGrind()
    {
        if(CaseFlowContext.Current.Side == TaskData.Side.Black)
        {
            mNextLoadingType = LoadingScreenType.HoLaunchBlack;
        }
        else
        {
            mNextLoadingType = LoadingScreenType.HoLaunchWhite;
        }
    }

	private void SetupLoadingScreen()
	{
		// Cleared first because Dictionary.Add throws on a duplicate key, so running this a second
		// time would otherwise fail.
		mLoadingScreenSetup.Clear();

		//We have one particular loading for launching a HO
		mLoadingScreenSetup.Add(new Transition(Scenes.AnyScene, Scenes.HiddenObjectScene, TaskData.Side.Black), LoadingScreenType.HoLaunchBlack);
		// AnyScene entries are only a fallback; the exact from/to entries below take precedence in
		// AssignNextLoading.
		mLoadingScreenSetup.Add(new Transition(Scenes.AnyScene, Scenes.HiddenObjectScene, TaskData.Side.White), LoadingScreenType.HoLaunchWhite);
		mLoadingScreenSetup.Add(new Transition(Scenes.AnyScene, Scenes.DialogScene, TaskData.Side.White), LoadingScreenType.Fade);
		mLoadingScreenSetup.Add(new Transition(Scenes.AnyScene, Scenes.DialogScene, TaskData.Side.Black), LoadingScreenType.Fade);
		mLoadingScreenSetup.Add(new Transition(Scenes.AnyScene, Scenes.MinigameScene, TaskData.Side.Black), LoadingScreenType.MinigameBlack);
		mLoadingScreenSetup.Add(new Transition(Scenes.AnyScene, Scenes.MinigameScene, TaskData.Side.White), LoadingScreenType.MinigameWhite);

		//Generic for case scene
		mLoadingScreenSetup.Add(new Transition(Scenes.HiddenObjectScene, Scenes.CaseScene, TaskData.Side.Black), LoadingScreenType.GeneralBlack);
		mLoadingScreenSetup.Add(new Transition(Scenes.HiddenObjectScene, Scenes.CaseScene, TaskData.Side.White), LoadingScreenType.GeneralWhite);
		mLoadingScreenSetup.Add(new Transition(Scenes.MinigameScene, Scenes.CaseScene, TaskData.Side.Black), LoadingScreenType.GeneralBlack);
		mLoadingScreenSetup.Add(new Transition(Scenes.MinigameScene, Scenes.CaseScene, TaskData.Side.White), LoadingScreenType.GeneralWhite);
		mLoadingScreenSetup.Add(new Transition(Scenes.DialogScene, Scenes.CaseScene, TaskData.Side.Black), LoadingScreenType.GeneralBlack);
		mLoadingScreenSetup.Add(new Transition(Scenes.DialogScene, Scenes.CaseScene, TaskData.Side.White), LoadingScreenType.GeneralWhite);

		//9) Travel to case from travel
		mLoadingScreenSetup.Add(new Transition(Scenes.WorldMap, Scenes.DialogScene, TaskData.Side.Unspecified), LoadingScreenType.GeneralBlack);
		mLoadingScreenSetup.Add(new Transition(Scenes.WorldMap, Scenes.CaseScene, TaskData.Side.Unspecified), LoadingScreenType.Generic);
		mLoadingScreenSetup.Add(new Transition(Scenes.WorldMap, Scenes.CaseScene, TaskData.Side.Black), LoadingScreenType.Generic);
		mLoadingScreenSetup.Add(new Transition(Scenes.WorldMap, Scenes.CaseScene, TaskData.Side.White), LoadingScreenType.Generic);

		//10) Travel to travel from case
		mLoadingScreenSetup.Add(new Transition(Scenes.CaseScene, Scenes.WorldMap, TaskData.Side.Unspecified), LoadingScreenType.Generic);
		mLoadingScreenSetup.Add(new Transition(Scenes.CaseScene, Scenes.WorldMap, TaskData.Side.White), LoadingScreenType.Generic);
		mLoadingScreenSetup.Add(new Transition(Scenes.CaseScene, Scenes.WorldMap, TaskData.Side.Black), LoadingScreenType.Generic);

		//11) Travel to travel from menu
		mLoadingScreenSetup.Add(new Transition(Scenes.MainMenu, Scenes.WorldMap, TaskData.Side.Unspecified), LoadingScreenType.Generic);
	}

	public static void ForceSpecificLoading(LoadingScreenType loadingType)
	{
		if (RAIISingleton.HasInstance)
		{
			// Stays in force until ShowUI opens a view; SetupNextLoadingScreen calls in between
			// change nothing.
			RAIISingleton<LoadingController>.Instance.mForceSpecificLoading = true;
			RAIISingleton<LoadingController>.Instance.mNextLoadingType = loadingType;
		}
	}

	public static void DelayCallbackAfterLoading(System.Action callback)
	{
		// IsLoading reads CallDepth, so with no instance or Model the callback runs at once.
		if (IsLoading)
		{
			System.Action OnLoadingDone = null;
			// One-shot handler: it removes itself and clears callback, so the callback runs at
			// most once.
			OnLoadingDone = () =>
			{
				HideLoadEvent -= OnLoadingDone;

				if (callback != null)
				{
					callback();
					callback = null;
				}
			};
			HideLoadEvent += OnLoadingDone;
		}
		else if (callback != null)
		{
			callback();
		}
	}
}
