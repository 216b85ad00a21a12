using ArticyEngine;
using ArticyEngine.Structures;
using Minigames.Internal;
using Minigames.KillStab;
using UnityEngine;

namespace Dialog
{
	/// <summary>
	/// The state of kill dialogs. Its lines play as in a plain dialog, except the kill-animation
	/// line, which starts the level's stab minigame; the stab's end moves the dialog on. Past the
	/// last line the texts are hidden, the minigame pays out and shows its score screen, and the
	/// dialog finishes once that screen is closed.
	/// </summary>
	public class KillDialogState : BaseDialogState
	{
		public static KillDialogState instance;

		[SerializeField]
		private GameObject mTopText;

		public override void OnInit()
		{
			base.OnInit();
			instance = this;
		}

		public override void OnUpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
		{
			KillStabMinigame stab = BaseMinigame.Instance as KillStabMinigame;
			if (subDialog is KillAnimDialogueFragment && stab != null)
			{
				stab.StartMinigame(MonoSingletonPrefab<DialogController>.Instance.ShowNextDialog);
				return;
			}
			base.OnUpdateDialog(subDialog, speakerName, listenerName);
		}

		public void OnDestroy()
		{
			instance = null;
		}

		/// <summary>
		/// Hides the speech bubbles of both characters.
		/// </summary>
		public void HideAnyBottomText()
		{
			MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.HideText();
			MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController.HideText();
		}

		public void HideTopText()
		{
			if (mTopText != null)
			{
				mTopText.SetActive(false);
			}
		}

		public void AnimationAfterScoreScreen()
		{
			MonoSingletonPrefab<DialogController>.Instance.Finish();
		}
	}
}
