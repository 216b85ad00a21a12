/*
 * Presenter that, when its view connects, sets up both feedback widgets and shows the black one
 * only when the current task's side is black, using white when there is no task data.
 */
using UnityEngine;
using BelsaZa;

namespace BelsaZa
{
	public class SpamClickFeedbackPresenter : GUIPresenter
	{
		#region Init
		private ISpamClickFeedbackView View
		{
			get{ return mView as ISpamClickFeedbackView; }
		}

		private ISpamClickFeedbackModel Model
		{
			get{ return mModel as ISpamClickFeedbackModel; }
		}
		#endregion

		public override void OnViewConnected ()
		{
			View.InitFeedback ();
			TaskData.Side side = NavigationController.CurrentTaskData != null ? NavigationController.CurrentTaskData.TaskSide : TaskData.Side.White;
			View.ShowSpamFeedback ( side == TaskData.Side.Black);
		}
	}
}
