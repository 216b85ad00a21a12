/*
 * Links the lacking-resource popup to its model. On connection the view gets the missing resource
 * type, and both exits clear the investigation menu's open flag before closing the GUI.
 */
namespace BelsaZa
{
	public class LackResourcePresenter : GUIPresenter
	{
		private ILackResourceView View { get { return mView as ILackResourceView; } }
		private ILackResourceModel Model { get { return mModel as ILackResourceModel; } }

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			View.Initialize(Model.GetLackingResource());
		}
		
		public void DoNeedVipAction()
		{
			// The model's action runs before the popup closes.
			Model.DoNeedVipAction();
			Close();
		}

		public void Close()
		{
			InvestigationMenuController.RessourceIsOpen = false;
			(View as GUIBaseView).CloseGui();
		}
	}
}
