/*
 * Drives the popup that unlocks a new case by waiting out a timer, spending cash, or buying a
 * store product. The main constructor reads the per-case cost, wall length and product id from
 * config, and builds the countdown from the wall start time saved on the user's case data. Each
 * payment path ends in SetCasewallBeenPaid, which sets mIsPaid. After that, purchase clicks return
 * early, and OnCloseComplete, raised once the view has closed, reports the unlock to the caller's
 * callback. The popup closes when ClosePopup is raised, after the spend animation or a store
 * callback.
 */
using DexterUtils;
using Taldavex.Data;
using Taldavex.Promise;
using SaveData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa
{
    public sealed class WorldmapNewCaseUnlockModel : IDisposable, IGUIModel, IWorldmapNewCaseUnlockModel
    {
        private int mCashCost = 200;
        private float mRealMoneyCost = 0.99f;
        private TimeSpan mWaitTime = new TimeSpan(0, 0, 10);
        private DateTime mWallStartTime = DateTime.MinValue;
        /// <summary>
        /// Set once an unlock path succeeds; it guards both purchase handlers against repeat
        /// spending and gates the unlock callback.
        /// </summary>
        private bool mIsPaid = false;

        private string mProductId;

        private CountdownTimer mCountdownTimer;
        private IWorldmapMarkerModel mMarkerData;
        private WorldMapController mController;
        public enum CompletionType { Waited, SocialCoin, RealMoney, Cash }
        private CompletionType mCompletionType;

        public event Action ClosePopup
        {
            add
            {
                mClosePopup += value;
            }
            remove
            {
                mClosePopup -= value;
            }
        }

        public int CashCost { get { return mCashCost; } }
        public float RealMoneyCost { get { return mRealMoneyCost; } }
        public bool TimerFinished { get { return mCountdownTimer.IsTimerDone(); } }
        public TimeSpan RemainingTime { get { return mCountdownTimer.GetTimerTimeSpan(); } }
        public IWorldmapMarkerModel MarkerData { get { return mMarkerData; } private set { mMarkerData = value; } }
        public bool IsCaseTranslated { get { return MarkerData.Translated; } }

        private Action mClosePopup = () => { };
        /// <summary>
        /// Empty default, so the delegate stays invokable even if the constructor is given a null
        /// onCaseUnlocked.
        /// </summary>
        private Action<string> mOnCaseUnlocked = (string a) => { };

        /// <summary>
        /// Parameterless form uses the sample marker and a ten-second timer measured from the
        /// current game time; no controller or unlock callback is set.
        /// </summary>
        public WorldmapNewCaseUnlockModel()
        {
            mMarkerData = MockWorldmapMarkerModel.Sample;
            mCountdownTimer = new CountdownTimer(TaldavexSingleton.CurrentTime, new TimeSpan(0, 0, 10));
        }

        public WorldmapNewCaseUnlockModel(IWorldmapMarkerModel caseData, WorldMapController controller, Action<string> onCaseUnlocked)
        {
            mMarkerData = caseData;
            mController = controller;
            mOnCaseUnlocked += onCaseUnlocked;

            var config = SwrveConfig.Get<CaseUnlockConfig>();
            mCashCost = config.GetCaseWallByPassCashCost(mMarkerData.Number);
            // The config value is taken as hours: a wall length of 24 gives a 24-hour wait.
            mWaitTime = new TimeSpan(config.GetCaseWallLength(mMarkerData.Number),0,0);
            mProductId = config.GetCaseWallProductIDs(mMarkerData.Number);
            mRealMoneyCost = PriceTableManager.GetPrice(mProductId);

            // The saved start timestamp anchors the countdown, so each new popup instance
            // continues from the same start time.
            mWallStartTime = CountdownTimer.GetDateTimeFromTimestamp(GetWallStartTime().Get());
            mCountdownTimer = new CountdownTimer(mWallStartTime, mWaitTime);

        }

        private Datum<long> GetWallStartTime()
        {
            return TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(mMarkerData.Name).CaseWallStartTime;
        }

        public void Dispose()
        {
            mMarkerData = null;
            mClosePopup = null;
            mOnCaseUnlocked = null;
            mController = null;
        }

        /// <summary>
        /// The callback receives an action that opens the cash market; the view attaches it to its
        /// close-complete event before closing, so the market opens once this popup is gone.
        /// </summary>
        public void OnSocialCoinsClicked(Action<Action> callback)
        {
            if (mIsPaid)
            {
                return;
            }

            UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
            // With enough cash, e.g. 250 against a cost of 200, the cost is spent at once and the
            // popup closes when the spend animation ends; with 150 the market path runs instead.
            if (userData.Cash.Get() >= mCashCost)
            {
                ResourcesHelper.SpendResource(ResourceType.Cash, "UnlockCase", mCashCost, 1, false);
                mCompletionType = CompletionType.Cash;
                SetCasewallBeenPaid();
                StartSpendAnim(mCashCost);
            }
            else
            {
                callback( () => {
                    mController.OpenMarketDelayed(ResourceType.Cash, () => { });} );
            }

        }

        public void OnRealMoneyClicked()
        {
            if (mIsPaid)
            {
                return;
            }

            // Anything short of full connectivity shows the connection-failure popup and resumes
            // map movement when it closes, without starting a purchase.
            if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
            {
                var resumeMovementCallback = new Action(mController.UnlockBackgroundMovement);
                var model = new InternetConnexionFailModel();
                GUIManager.ShowUI<InternetConnexionFailView>(model, resumeMovementCallback, true, null, true, false, true).Then(() => resumeMovementCallback()).Done();
            }
            else if (StoreWrapper.BillingSupported)
            {
                // Failure and cancellation share one handler, which unsubscribes both and restores
                // map movement.
                StoreWrapper.PurchaseFailedEvent += OnPurchaseCancelled;
                StoreWrapper.PurchaseCancelledEvent += OnPurchaseCancelled;
                PurchaseWatcher.RegisterProductCallback(mProductId, PurchaseSuccess);
                PurchaseWatcher.DeveloperPayload = MarkerData.Name;

                StoreWrapper.PurchaseProduct(mProductId);
            }
            else
            {
                StoreUtils.ShowBillingNotSupported();
            }
        }

        private void OnPurchaseCancelled(string productId, string error)
        {
            StoreWrapper.PurchaseFailedEvent -= OnPurchaseCancelled;
            StoreWrapper.PurchaseCancelledEvent -= OnPurchaseCancelled;
            mController.UnlockBackgroundMovement();
        }

        /// <summary>
        /// Runs for any status reported for the product; only PURCHASED marks the case as paid, but
        /// the product callback is cleared and the popup closes in every case.
        /// </summary>
        private void PurchaseSuccess(string productId, PurchaseWatcher.ProductStatus status, string receip, string receipSignature)
        {
            if (status == PurchaseWatcher.ProductStatus.PURCHASED)
            {
                ResourcesHelper.LogPurchase(productId, 0, receip, ResourcesHelper.DexterCurrency.none, receipSignature);
                mCompletionType = CompletionType.RealMoney;
                SetCasewallBeenPaid();
            }

            PurchaseWatcher.ClearProductCallback(mProductId);
            mClosePopup();
        }


        public void OnWaitedClicked()
        {
            mCompletionType = CompletionType.Waited;
            SetCasewallBeenPaid();
        }

        private void SetCasewallBeenPaid()
        {
            // Cancels the pending system notification whose id is the marker name, then logs the
            // unlock.
            StopCaseUnlockedNotification();

            string analyticsEvent = "Cases;All;Unlocked";
            var eventProperties = new Dictionary<string, object>()
            {
                { "case_name", DexterUtils.CaseUtils.GetCaseLogName(MarkerData.Name, MarkerData.Number) }
            };
            FenteRaAnalytics.LogEvent(analyticsEvent, eventProperties, FenteRa.Analytics.TargetedAnalytics.AccessC);

            mIsPaid = true;
        }

        private void StartSpendAnim(int cost)
        {
            // Plays the reverse inventory animation for the spent cash; its end callback
            // re-enables input broadcast and raises ClosePopup.
            mController.InventoryItemBeenUsedReverse(ResourceType.Cash, cost, OnSpendAnimEnded);
        }

        private void OnSpendAnimEnded()
        {
            LockInputManager.EnableBroadCast(true);
            mClosePopup();
        }

        /// <summary>
        /// Raised once the view has finished closing. It reports the unlock by marker name only
        /// when a path succeeded, and it always unlocks background map movement, whether the popup
        /// was paid for or dismissed.
        /// </summary>
        public void OnCloseComplete()
        {
            if (mIsPaid)
            {
                mOnCaseUnlocked(mMarkerData.Name);
            }

            mController.UnlockBackgroundMovement();
        }

        private void StopCaseUnlockedNotification()
        {
            SystemNotification.StopNotificationById(MarkerData.Name);
        }
    }
}
