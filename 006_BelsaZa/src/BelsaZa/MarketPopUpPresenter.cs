/*
 * Presenter that connects a market view to its market model and forwards every view request to the
 * model. When the view connects, it initializes the view and then subscribes the view's handlers
 * to the model's close, price-update and not-enough-cash events. Dispose removes those same
 * handlers before the base dispose runs.
 */
using System;
using System.Collections.Generic;

namespace BelsaZa
{
    public sealed class MarketPopUpPresenter : GUIPresenter
    {
        private bool mDisposed;

        public MarketPopUpPresenter() {}

        /// <summary>
        /// The cast uses as, so this returns null if the attached view does not implement
        /// IMarketPopUpView.
        /// </summary>
        private IMarketPopUpView View
        {
            get { return mView as IMarketPopUpView; }
        }

        private IMarketPopUpModel Model
        {
            get { return mModel as IMarketPopUpModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            View.InitView(); //Init market locals
            Model.OnCloseClicked += View.OnCloseClicked;
            Model.OnPricesUpdated += View.RefreshMarketItems;
            Model.OnNotEnoughCash += View.OnNotEnoughCash;
        }

        public ResourceType MarketType {
            get {
                return Model.MarketType;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The flag ensures the handlers are removed only once, even if Dispose is called
            // repeatedly; base.Dispose still runs on every call.
            if (!mDisposed)
            {
                Model.OnPricesUpdated -= View.RefreshMarketItems;
                Model.OnCloseClicked -= View.OnCloseClicked;
                Model.OnNotEnoughCash -= View.OnNotEnoughCash;
                mDisposed = true;
            }
            base.Dispose(disposing);
        }

        public List<MarketItem.Item> GetMarketItems() {
            return Model.GetMarketItems();
        }

        /// <summary>
        /// Unlike the Dexter Dollars path, the model also records that the player has bought
        /// something and plays the cash effect before processing the transaction.
        /// </summary>
        public void TriggerItemBought(MarketItem.Item boughtItem) {
            Model.OnItemBought(boughtItem);
        }

        public void TriggerItemBoughtWithDexterDollars(MarketItem.Item boughtItem) {
            Model.OnItemBoughtWithDexterDollars(boughtItem);
        }

        public void OnInventoryItemUsed(EconomyConfig.EnergyPackType packType) {
            Model.OnInventoryItemUsed(packType);
        }

        /// <summary>
        /// The model passes its payload-applying callbacks to this feedback, so the energy queued
        /// by OnInventoryItemUsed is granted through it.
        /// </summary>
        public void TriggerInventoryUsedFeedback(EconomyConfig.EnergyPackType packType){
            Model.TriggerInventoryUsedFeedback(packType);
        }
        public void LaunchVideoAdAnimation(Action onTrigger, Action onAnimEnd, int quantity, ResourceType resourceType) {
			Model.LaunchVideoAdAnimation(onTrigger, onAnimEnd, quantity, resourceType);
        }

        public void OnOfferWallCreditReceived(int credits) {
			Model.OnOfferWallCreditReceived(credits);
        }

	    /// <summary>
	    /// Check for state of the starter pack.
	    /// </summary>
	    public void CheckForStarterPackEnd()
	    {
	        Model.CheckForStarterPackEnd();
	    }

        /// <summary>
        /// When a cash starter pack is active, the model keeps refreshMarket and calls it after the
        /// starter pack is bought.
        /// </summary>
        public List<MarketItemCardModel> SetupMarketItem(Action refreshMarket, Action<MarketItem.Item> onItemBought, Action<MarketItem.Item> onItemBoughtWithDexterDollars, ResourceType type) {
			return Model.SetupMarketItem(refreshMarket, onItemBought, onItemBoughtWithDexterDollars, type);
		}
	}
}
