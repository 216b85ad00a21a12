/*
 * Presenter for the energy bar boost popup. It relays the model's resource controller and
 * resources view to the view, and closes the view on request.
 */
namespace BelsaZa
{
    public class BoostEnergyBarPresenter : GUIPresenter
    {
        private IBoostEnergyBarView View
        {
            get { return mView as IBoostEnergyBarView; }
        }

        private IBoostEnergyBarModel Model
        {
            get { return mModel as IBoostEnergyBarModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // This runs after the model is set, which the price lookup needs because the view
            // reaches the bar through GetResourcesView.
            View.ChangeButtonText();
        }

        public IResourceTranslationController GetController()
        {
            return Model.GetController();
        }

        public ResourcesView GetResourcesView()
        {
            return Model.GetResourcesView();
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }
}
