/*
 * Drives the end-of-case item in the to-do list. Init shows the play button, stores the view and
 * starts a small state machine. The Initialize state fills in the description and moves straight
 * to Unselected, which plays the selection clip in reverse. Selecting raises the selected event,
 * switches to Selected, plays the clip forward and plays a sound. Deselecting goes back to
 * Unselected. PlayAnim runs the clip on the legacy Animation component and starts the base
 * OnAnimationEnd coroutine, which keeps mIsChangingState set until the clip stops. Pressing start
 * loads the world map and asks it to move to the last case.
 */
using BelsaZa;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public sealed class ToDoEndCase : ToDoElement
{
	#region Constants
	private const string SelectionAnimName = "SelectToDoButton";
	#endregion

	#region Properties
	[SerializeField] private GameObject    mPlayButton;
	[SerializeField] private Text          mLargeDescriptionLabel;
	#endregion

	#region Variables
	private EndCaseState mCurrentState;
	#endregion

	#region Contruct
	public void Init(TodoView view)
	{
		mPlayButton.SetActive(true);
		mView = view;

		ChangeState(new EndCaseInitializeState(this));
	}
	#endregion
	#region StateMachine functions
	public override void PlayAnim(string animName, bool reverse = false)
	{
		Animation animBar = GetComponent<Animation>();
		if (animBar == null)
		{
			Debug.LogError("Pas de composant animation attache au GameObject");
			return;
		}
    
		if (animBar.GetClip(animName) == null)
		{
			Debug.LogError("Animation with name " + animName + " not found!");
			return;
		}
    
		// A reversed clip runs at speed -1 from its end, so a 0.5 s clip starts at time 0.5 and
		// plays back to 0.
		if (reverse)
		{
			animBar[animName].speed = -1;
			animBar[animName].time = animBar[animName].length;
		}
		else
		{
			animBar[animName].speed = 1;
			animBar[animName].time = 0;
		}
    
		animBar.Play(animName);

		// The coroutine waits the clip length and then for playback to stop before clearing
		// mIsChangingState and raising TransitionCompletedEvent.
		StartCoroutine(OnAnimationEnd(animBar[animName].length));
	}

	/// <summary>
	/// Setup widget values in start
	/// </summary>
	public void SetupWidgetValues()
	{
		SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Value;
		string localizedString = LocalizationManager.GetLocal("TODO_ENDCASE_LARGEDESCRIPTION");
		// The localized text is used as a format string, and the user's last available case number
		// fills its placeholder.
		mLargeDescriptionLabel.text = string.Format(localizedString, user.LastAvailableCaseNumber.Value);
	}

	private void ChangeState(EndCaseState state)
	{
		if (mCurrentState != null)
		{
			mCurrentState.LeaveState();
		}

		// The new state is assigned before EnterState runs. This matters because Initialize calls
		// ChangeState from inside its own EnterState, and the nested call must leave Initialize,
		// not the previous state.
		mCurrentState = state;
		mCurrentState.EnterState();
	}
	#endregion

	#region Callbacks
	public void OnStartButtonClick()
	{
		WorldMapController.ShouldTranslateToLastCase = true;
		NavigationController.LoadScene(Scenes.WorldMap);
	}

	public override void OnSelectWidget()
	{
		// Selection is ignored while a selection clip is still running, so a fast hover cannot
		// interrupt a transition.
		if (!mIsChangingState)
		{
			mCurrentState.OnSelect();
		}
	}

	public override void OnDeselect()
	{
		if (!KeepSelection && mView.IsInputActive)
		{
			mCurrentState.OnDeselect();
		}
	}

	/// <summary>
	/// You're always ready to travell to the next case...
	/// </summary>
	public override bool CanBeCompleted()
	{
		return true;
	}
	#endregion
    
	#region State Class Declaration
	public abstract class EndCaseState
	{
		protected ToDoEndCase mOwner;

		public virtual void EnterState()
		{
		}

		public virtual void LeaveState()
		{
		}

		public virtual void OnDeselect()
		{
		}

		public virtual void OnSelect()
		{
		}
	}

	#region State Implementation
	public class EndCaseInitializeState : EndCaseState
	{
		public EndCaseInitializeState(ToDoEndCase owner)
		{
			mOwner = owner;
		}

		public override void EnterState()
		{
			mOwner.SetupWidgetValues();
			mOwner.ChangeState(new EndCaseUnselectedState(mOwner));
		}
	}

	public class EndCaseUnselectedState : EndCaseState
	{
		public EndCaseUnselectedState(ToDoEndCase owner)
		{
			mOwner = owner;
		}

		public override void EnterState()
		{
			mOwner.PlayAnim(SelectionAnimName, true);
		}

		public override void OnSelect()
		{
			mOwner.OnSelected(mOwner);
			mOwner.ChangeState(new EndCaseSelectedState(mOwner));
			MasterAudio.PlaySoundAndForget("Open_Task_List");
		}
	}

	public class EndCaseSelectedState : EndCaseState
	{
		public EndCaseSelectedState(ToDoEndCase owner)
		{
			mOwner = owner;
		}

		public override void EnterState()
		{
			mOwner.PlayAnim(SelectionAnimName);
		}

		public override void OnDeselect()
		{
			mOwner.ChangeState(new EndCaseUnselectedState(mOwner));
		}
	}
	#endregion
	#endregion
}
