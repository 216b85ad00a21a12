/*
 * Backs the popup that offers to double a prize, in two modes. In the free mode a Facebook login
 * triggers the registered double-request actions. In the paid mode a store purchase of ProductId
 * is reported through the bought-double-prize callback. Purchase callbacks are registered with
 * PurchaseWatcher before buying, and the registration is cleared when the transaction is
 * processed. DoublePrizesFallback completes a purchase that arrives outside the popup, using data
 * packed in the developer payload.
 */
using System;
using FenteRa.Analytics;
using CoreEngine;
using CoreEngine.Social;
using Facebook.Unity;
using UnityEngine;

namespace BelsaZa
{
    public sealed class DoublePrizesModel : IDisposable , IGUIModel , IDoublePrizesModel
    {
        Action<bool> mHasBoughtDoublePrize;
        int mTier;
        Action mOnClose = () => { };
        Action mOnDoubleRequest = () => { };
        Action mOnPurchaseCompleted = () => { };

        public DoublePrizesModel()
        {
        }

        /// <summary>
        /// Free-doubling setup: onDoubleRequest runs after a successful Facebook connect.
        /// </summary>
        public DoublePrizesModel(Action onClose , Sprite prizeSprite , Action onDoubleRequest, int basePrizeQuantity, bool isPaidButton = false)
        {
            mOnClose = onClose;
            mOnDoubleRequest = onDoubleRequest;
            BasePrizeQuantity = basePrizeQuantity;
            IsBuyable = isPaidButton;
            PrizeSprite = prizeSprite;
        }

        /// <summary>
        /// Purchase setup: hasBoughtDoublePrize receives true on a completed purchase, and receives
        /// false on decline when isBuyablePopup is set.
        /// </summary>
        public DoublePrizesModel(Action onClose , Sprite prizeSprite, int basePrizeQuantity, bool isBuyablePopup, string productId, int tier, Action<bool> hasBoughtDoublePrize = null)
        {
            mOnClose = onClose;
            mHasBoughtDoublePrize = hasBoughtDoublePrize;
            BasePrizeQuantity = basePrizeQuantity;
            PrizeSprite = prizeSprite;
            mTier = tier;
            IsBuyable = isBuyablePopup;
            ProductId = productId;
        }

        public int BasePrizeQuantity
        {
            get;
            private set;
        }

        public bool IsBuyable
        {
            get;
            private set;
        }


        public Sprite PrizeSprite
        {
            get;
            private set;
        }

        public string ProductId
        {
            get;
            private set;
        }

        /// <summary>
        /// Handles a purchase consumed outside the popup. It clears the product callback, logs the
        /// purchase, then reads a payload of tier, reward and achievement id separated by '/', in
        /// that order. The resources are granted only if there are exactly three parts and both
        /// numbers parse.
        /// </summary>
        public static void DoublePrizesFallback(PurchaseConsumeFallback.Purchase purchase)
        {
            var dpm = new DoublePrizesModel();
            dpm.ProcessTransaction(purchase.ProductId, purchase.ReceiptId, purchase.Signature);

            string[] payload = purchase.DeveloperPayload.Split('/');

            int tier = 0;
            int achievementReward = 0;
            if(payload.Length == 3 && int.TryParse(payload[1], out achievementReward) &&
               int.TryParse(payload[0], out tier))
            {
                TaldavexSingleton.Context.CurrentUser.Get().FallbackAchievementToSetClaimed.Set(payload[2]);
                AchievementQuestView.GiveResources(tier,(AchievementsFamily.AchievementReward)achievementReward);
            }else{
                Debug.LogError("AchievementQuest fallBack failed. Couldn't find values.");
            }
        }
        /// <summary>
        /// Stores the completion action first. It then shows the connection-failure UI without full
        /// network, starts the purchase when billing is supported, or shows the
        /// billing-not-supported message otherwise.
        /// </summary>
        public void OnBuyClicked(Action onPurchaseCompleted)
        {
            mOnPurchaseCompleted = onPurchaseCompleted;

            if(NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
            {
                var model = new InternetConnexionFailModel();
                GUIManager.ShowUI<InternetConnexionFailView>(model, () =>{

                }).Done();
            }
            else if (StoreWrapper.BillingSupported) 
            {
                // Registered before purchasing so that the store result for this product reaches
                // OnPurchaseCompleted.
                PurchaseWatcher.RegisterProductCallback(ProductId, OnPurchaseCompleted);
                StoreWrapper.PurchaseProduct(ProductId);
            }
            else
            {
                StoreUtils.ShowBillingNotSupported();
            }
        }

        public void ProcessTransaction(string productId,string receip, string receipSignature)
        {
            PurchaseWatcher.ClearProductCallback(productId);

            // Logged with an amount of 0 and no currency.
            ResourcesHelper.LogPurchase(productId, 0, receip, ResourcesHelper.DexterCurrency.none, receipSignature);
        }

        public void OnFacebookConnectClicked()
        {
            PreconnexionGiftManager.ConnectToFacebook(OnFacebookResult);
        }

        public void RegisterOnDoubleRequest(Action onDoubleRequest)
        {
            // Adds to the existing actions instead of replacing them.
            mOnDoubleRequest += onDoubleRequest;
        }

        /// <summary>
        /// Runs the close action first; a buyable popup then also reports that no purchase was
        /// made.
        /// </summary>
        public void CloseWithoutDoubling()
        {
            if(mOnClose != null) mOnClose.Invoke();

            if(IsBuyable == true)
            {
                mHasBoughtDoublePrize(false);
                return;
            }
        }

        /// <summary>
        /// Only the Bought status has any effect. It reports success, runs the stored completion
        /// action, and then processes the transaction, which also clears this callback's
        /// registration.
        /// </summary>
        void OnPurchaseCompleted(string productId, PurchaseWatcher.ProductStatus status, string receip, string receipSignature)
        {
            if (status == PurchaseWatcher.ProductStatus.Bought) 
            {	
                mHasBoughtDoublePrize(true);

                mOnPurchaseCompleted();

                ProcessTransaction(productId, receip, receipSignature);
            }
        }

        void OnFacebookResult(SocialResult result)
        {
            BranchWrapper.OnFacebookConnect(result);

            LockInputManager.EnableGUIInput(false);
            if(FB.IsLoggedIn == true)
            {
                // Fires the double-request actions once, then resets them so a later login result
                // doesn't fire them again.
                mOnDoubleRequest();
                mOnDoubleRequest = () => { };
            }
        }

        public void Dispose()
        {
            mHasBoughtDoublePrize = null;
        }
    }
}
