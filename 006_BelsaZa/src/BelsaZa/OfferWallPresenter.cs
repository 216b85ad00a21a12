/*
 * Passes the view's click to the model's OnClick; connecting the view adds nothing beyond the base
 * behavior.
 */
namespace BelsaZa
{
    public class OfferWallPresenter : GUIPresenter
    {
        private IOfferWallView View
        {
            get { return mView as IOfferWallView; }
        }

        private IOfferWallModel Model
        {
            get { return mModel as IOfferWallModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
        }

        public void OnClick()
        {
            Model.OnClick();
        }
    }
}
