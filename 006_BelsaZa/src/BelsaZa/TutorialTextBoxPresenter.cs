/*
 * Fills the text-box view from the model on connection and relays its button presses to the model.
 */
namespace BelsaZa
{
	using CoreEngine;

	public class TutorialTextBoxPresenter : GUIPresenter
	{
		private ITutorialTextBoxView View 
			{ get { return mView as ITutorialTextBoxView; } }
		private ITutorialTextBoxModel Model 
			{ get { return mModel as ITutorialTextBoxModel; } }

		public override void OnViewConnected()
		{
			base.OnViewConnected();

			View.SetExplanation(Model.Explanation);
			// The shared continue dock is shown when skip is active, or when continue is active
			// with no gift. With continue on and a Cash gift it stays hidden, and the gift zone's
			// own button is used instead.
			View.SetContinueButtonActive(Model.IsSkipButtonActive || (Model.IsContinueButtonActive && Model.ResourceGift == ResourceType.None), Model.IsSkipButtonActive);
			View.SetPortraitSide(Model.BoxSide);
			View.SetResourceGift(Model.ResourceGift, Model.GiftAmount);
		}

		public void OnContinueButtonPressed()
		{
			Model.OnContinueButtonPressed();
		}

		public void OnSkipButtonPressed()
		{
			Model.OnSkipButtonPressed();
		}

		public void Close()
		{
			(View as GUIBaseView).CloseGui();
		}
	}
}
