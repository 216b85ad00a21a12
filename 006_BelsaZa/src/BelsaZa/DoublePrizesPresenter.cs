/*
 * Presenter for the double-prize popup. It exposes the model's prize data to the view and forwards
 * buy and Facebook clicks to the model. It closes the view when the model reports a double
 * request, and on decline it runs the model's no-doubling handling after the close completes.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public class DoublePrizesPresenter : GUIPresenter
    {
        private IDoublePrizesView View { get { return mView as IDoublePrizesView; } }
        private IDoublePrizesModel Model { get { return mModel as IDoublePrizesModel; } }

        public int BasePrizeQuantity{ get { return Model.BasePrizeQuantity; } }
        public Sprite PrizeSprite{ get { return Model.PrizeSprite; } }
        public bool IsBuyable{ get { return Model.IsBuyable; } }
        public string ProductId{ get { return Model.ProductId; } }
        public override void OnViewConnected()
        {
            base.OnViewConnected();

            View.Init();

            Model.RegisterOnDoubleRequest(()=>
            {
                Close();
            });
        }

        public void OnBuyClicked(Action onPurchaseCompleted)
        {
            Model.OnBuyClicked(onPurchaseCompleted);
        }

        /// <summary>
        /// Subscribes CloseWithoutDoubling to the view's close-complete event before closing, so
        /// the model's decline handling runs once the view has finished closing.
        /// </summary>
        public void DeclineOffer()
        {
            (View as GUIBaseView).OnCloseComplete += Model.CloseWithoutDoubling;
            Close();
        }

        public void OnFacebookConnectClicked()
        {
            Model.OnFacebookConnectClicked();
        }

        void Close()
        {
            (View as GUIBaseView).CloseGui();
        }   
    }
}
