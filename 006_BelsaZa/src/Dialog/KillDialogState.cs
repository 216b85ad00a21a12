using UnityEngine;

namespace Dialog
{
	/// <summary>
	/// The state of kill dialogs. Its lines play as in a plain dialog; past the last line the
	/// texts are hidden while the kill minigame runs, and the dialog finishes once the minigame's
	/// score screen is closed.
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
