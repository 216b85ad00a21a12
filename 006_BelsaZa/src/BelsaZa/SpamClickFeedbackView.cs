/*
 * View holding a white and a black click-spam feedback widget. The presenter calls InitFeedback
 * and then ShowSpamFeedback, which remembers the side and subscribes to the scene's time-up event.
 * When time runs out, only the widget that was shown is hidden and reset. Dispose unsubscribes and
 * destroys both widgets once.
 */
using UnityEngine;

namespace BelsaZa
{
    [GUIAttribute(typeof(SpamClickFeedbackPresenter))]
    public sealed class SpamClickFeedbackView : GUIBaseView, IGUIView, ISpamClickFeedbackView
    {
		#region Editor
		[SerializeField]
		private ClickSpamFeedback mSpamWhiteFeedback;
		[SerializeField]
		private ClickSpamFeedback mSpamBlackFeedback;
		#endregion

		#region Init
		private SpamClickFeedbackPresenter Presenter
		{
			get{ return mPresenter as SpamClickFeedbackPresenter; }
		}
		#endregion

		#region Methods
		public void ShowSpamFeedback(bool isBlack)
		{
			// Stored so that OnTimeIsUp, which the scene controller calls later, resets the same
			// widget that was shown here.
			mIsBlack = isBlack;
			HiddenObjectSceneController.RegisterOnTimeIsUp(OnTimeIsUp);
			if (isBlack)
			{
				mSpamBlackFeedback.Show();
			}
			else
			{
				mSpamWhiteFeedback.Show();
			}
		}

		public void InitFeedback()
		{
			mSpamBlackFeedback.InitialSetup(this);
			mSpamWhiteFeedback.InitialSetup(this);
		}


		protected override void Dispose(bool disposing)
		{
			// mDisposed guards the unsubscribe and the destroys, so a second Dispose call only
			// reaches the base.
			if(!mDisposed)
			{
				HiddenObjectSceneController.UnregisterOnTimeIsUp(OnTimeIsUp);
				Destroy(mSpamWhiteFeedback);
				mSpamWhiteFeedback = null;
				Destroy(mSpamBlackFeedback);
				mSpamBlackFeedback = null;
				mDisposed = true;
			}
			base.Dispose (disposing);
		}

		private void OnTimeIsUp()
		{
			if (mIsBlack)
			{
				mSpamBlackFeedback.HideAndReset();
			}
			else
			{
				mSpamWhiteFeedback.HideAndReset();
			}
		}

		private bool mIsBlack;
		private bool mDisposed;
		#endregion
    }
}
