/*
 * Handles the rate-experience buttons: each one calls the model first and then closes the view
 * through GUIBaseView.CloseGui.
 */
namespace BelsaZa
{
    using Taldavex;

    using SaveData;

    public class RateMyExperiencePresenter : GUIPresenter
    {
		private IRateMyExperienceView View
		{
			get { return mView as IRateMyExperienceView; }
		}
		
		private IRateMyExperienceModel Model
		{
			get { return mModel as IRateMyExperienceModel; }
		}

		public void Close()
		{
            Model.OnClose();
			(View as GUIBaseView).CloseGui();
        }

        public void YesClicked()
        {
            Model.LaunchRateMyAppInApp();
            Close();
        }

        public void FeedbackClicked()
        {
            Model.LaunchFeedbackInApp();
            Close();
        }
    }
}
