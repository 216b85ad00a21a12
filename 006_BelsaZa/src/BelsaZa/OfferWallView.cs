/*
 * Sub-UI view whose click handler passes to the presenter, which asks the model to open the offer
 * wall.
 */
namespace BelsaZa
{
    [GUIAttribute(typeof(OfferWallPresenter))]
    public class OfferWallView : MarketBaseView, IOfferWallView
    {
        private OfferWallPresenter Presenter
        {
            get { return mPresenter as OfferWallPresenter; }
        }

        public override bool IsSubUI
        {
            get { return true; }
        }

        /// <summary>
        /// Launches the offerwall
        /// </summary>
        public void OnClick()
        {
            Presenter.OnClick();
        }
    }
}
