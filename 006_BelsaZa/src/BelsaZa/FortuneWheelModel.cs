using CoreEngine.TimeTracker;
using Taldavex.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelsaZa
{
    public sealed class FortuneWheelModel : IDisposable, IGUIModel, IFortuneWheelModel
    {
        const string FreeSpinLocale = "GUI_FREE_TACTICAL_BOOSTER";

        /// <summary>
        /// Dictionary of prizes -> Prizes have quantity and golden status
        /// </summary>
        private IDictionary<string, FortuneWheelConfig.PrizeData> mPrizeTable;
        private string mPrizeId = "Cash";

        /// <summary>
        /// List of prizees, a nemes => type of prize, Weight => Probably of getting it, 
        /// WinInterval => Range of drawns that will get that prize
        /// </summary>
        private IList<FortuneWheelConfig.WheelEntry> mWheel;
        private string mLastGivenPrize;
        private int mLastGivenPrizeQuantity;
        private BaseResourcePayload mPayload;
        private int mWinningPrize;
        private int mHackedItemIndex = -1;

        private IList<string> mWheelOrdering;
        Action _OnMegaWheelConfirmed = () => { };
        Action _OnPurchaseFailed = () => { };

        public event Action OnMegaWheelBought
        {
            add { _OnMegaWheelConfirmed += value; }
            remove { _OnMegaWheelConfirmed -= value; }
        }

        public event Action OnPurchaseFailed
        {
            add { _OnPurchaseFailed += value; }
            remove { _OnPurchaseFailed -= value; }
        }

        /// <summary>
        /// Price of the extra spin. If its the second spin its a swrve price, if not
        /// its free. It is a string as it can be cash and this it needs to be formatted.
        /// On events without swrve, it is hardcoded to be cash, so it never needs to be formatted
        /// with swrve
        /// </summary>
        public string ExtraSpinPrice
        { get; private set; }

        /// <summary>
        /// Get the ordering of the prizes by name, so the view can match each prize in 
        /// the ordering with its proper sprite
        /// </summary>
        public IList<string> WheelOrdering
        { get { return mWheelOrdering; } }

        /// <summary>
        /// The winning prize index in  mWheel
        /// </summary>
        public int WinningPrizeIndex
        { get; private set; }

        /// <summary>
        /// The quantity of resource wined. If you are playin a event it
        /// gets modified by the happy hours config
        /// </summary>
        public int WinningPrizeQuantity
        {
            get { return SwrveConfig.Get<HappyHoursConfig>().ApplyResourceModifier(mWinningPrize, mPrizeId); }
            private set { mWinningPrize = value; }
        }

        public bool IsFiveStarsWheel
        { get; private set; }

        public bool IsMegaWheel
        { get; private set; }

        public float WorldmapFreeWheelDelay
        { get { return SwrveConfig.Get<FortuneWheelConfig>().WorldmapSecondsBeforeFreeSpin; } }

        public bool PaidSpin
        { get; private set; }


        public bool FreeSecondSpinGiven
        {
            get
            {
                return FTUEUtils.FTUEData.FreeSecondWheelSpinGiven.Get();
            }
            private set
            {
                FTUEUtils.FTUEData.FreeSecondWheelSpinGiven.Set(value);
            }
        }

        public IFortuneWheelTutorialSceneController TutorialController
        { get; private set; }

        #region TotalWeigth
        int mTotalWeight
        { get { return mWheel[7].Weight + mWheel[7].WinInterval; } }
        #endregion

        #region QuantityIndex
        private int mQuantityIndex
        {
            get
            {
                return IsMegaWheel ? 1 : 0;
            }
        }
        #endregion

        #region SecondSpinProductId
        private string SecondSpinProductId
        {
            get
            {
                return IsFiveStarsWheel ? SwrveConfig.Get<FortuneWheelConfig>().ScorescreenSecondSpinProductId : SwrveConfig.Get<FortuneWheelConfig>().WorldmapMegaWheelCashPrice.ToString();
            }
        }

        #endregion

        FortuneWheelModel()
        {

        }

        public FortuneWheelModel(bool isFiveStarsWheel, IFortuneWheelTutorialSceneController tutorialController, bool initAsMegaWheel = false, bool delayResources = true)
        {
            TutorialController = tutorialController;
            mPrizeTable = SwrveConfig.Get<FortuneWheelConfig>().GetPrizeTable();

            IsFiveStarsWheel = isFiveStarsWheel;
            Init(initAsMegaWheel);
            if (!initAsMegaWheel)
            {
                GivePrizeAndSave(delayResources);
            }
            SetExtraSpinPrice();
        }

        /// <summary>
        /// The fallback fires up a consumable consumption and if it is for this wheel product id, this case
        /// it gives it to the user. ALWAYS A CASH! Hardcoded here!. Wheel has to be created by the fallback, as it gives the prizes in its
        /// constructor
        /// </summary>
        /// <param name="purchase"></param>
        public static void MegaWheelConsumeFallback(PurchaseConsumeFallback.Purchase purchase)
        {
            FortuneWheelConfig config = SwrveConfig.Get<FortuneWheelConfig>();
            FortuneWheelModel wheel = new FortuneWheelModel();
            wheel.mPrizeTable = config.GetPrizeTable();
            wheel.IsFiveStarsWheel = (config.ScorescreenSecondSpinProductId == purchase.ProductId);
            wheel.Init(true);
            wheel.GivePrizeAndSave(false);
            wheel.Dispose();
        }

        /// <summary>
        /// Gets the prize image at the FortuneWheelImageMapping, it autocomplete the string
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Texture GetPrizeImage(string name)
        {
            return SwrveConfig.Get<FortuneWheelImageMapping>().GetImage(name).texture;
        }

        /// <summary>
        /// Called on Mega wheel confirmation button. Inits the wheel as a mega wheel
        /// </summary>
        public void InitMegaWheel()
        {
            Init(true);
        }

        public void ConfirmSecondSpin(Transform wheelButton)
        {
            if (FreeSecondSpinGiven)
            {
                if (IsFiveStarsWheel)
                    BuyMegaRewardWheel();
                else
                    BuyCashWheel(wheelButton);
            }
            else
            {
                GiveMegaRewardWheel();
            }
        }

        /// <summary>
        /// Set a prize price to ensure that the spin button always has a non free price. Get the indext by using
        /// WinningPrizeIndex property. If there is a index that is free and should not be we need to handle it here or
        /// in the view
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool PrizeIsGolden(int index)
        {
            string name = mWheel[index].Name;
            return mPrizeTable[name].IsGolden;
        }

        /// <summary>
        /// Set the price of the extra spin
        /// </summary>
        void SetExtraSpinPrice()
        {
            if (FreeSecondSpinGiven)
            {
                if (IsFiveStarsWheel)
                    ExtraSpinPrice = PriceTableManager.GetPrice(SecondSpinProductId).ToString("C", PriceTableManager.GetCultureInfo());
                else
                {
                    ExtraSpinPrice = SecondSpinProductId;
                }
            }
            else
            {
                ExtraSpinPrice = LocalizationManager.GetLocal(FreeSpinLocale);
            }
        }

        /// <summary>
        /// Shared init of the wheel ( I know... bad naming :( )
        /// </summary>
        /// <param name="isMegaWheel"></param>
        private void Init(bool isMegaWheel)
        {
            PaidSpin = false;
            IsMegaWheel = isMegaWheel;

            FortuneWheelConfig config = SwrveConfig.Get<FortuneWheelConfig>();

            if (IsFiveStarsWheel)
            {
                mWheel = IsMegaWheel ? config.GetMasterHoMegaWheelTable() : config.GetMasterHoWheelTable();
            }
            else // load table from wordmap
            {
                mWheel = IsMegaWheel ? config.GetWorldmapMegaWheelTable() : config.GetWorldmapWheelTable() ;
                if (isMegaWheel && ResourcesView.HasInstance)
                {
                    Canvas cashCanvas = ResourcesView.Instance.mHUD.Cash.GetComponentInChildren<Canvas>();
                    cashCanvas.overrideSorting = true;
                }
            }
            
            mWheel = new List<FortuneWheelConfig.WheelEntry>(mWheel);

            if (mWheel[mWheel.Count - 1].Weight < mWheel.Count - 1)
            {
                mHackedItemIndex = mWheel[mWheel.Count - 1].Weight;
                mWheel.RemoveAt(mWheel.Count - 1);
            }

            SetWheelOrdering();
            SetWinningPrize();
            SetExtraSpinPrice();
        }

        /// <summary>
        /// The sprties that build the wheel are not ordered as the quantities in Swrve config
        /// are. Mapping has the same order and the sprite names match so it is easy so we store
        /// a list by name so it is easy to get back the proper index in the mation array
        /// </summary>
        void SetWheelOrdering()
        {
            mWheelOrdering = new List<string>();
            for (int i = 0; i < mWheel.Count; ++i)
            {
                mWheelOrdering.Add(mWheel[i].Name);
            }
        }

        /// <summary>
        /// Based in the probability tables and is given as the range for the prize goes
        /// from 0 to mTotalWeight
        /// </summary>
        private void SetWinningPrize()
        {
            int drawn = UnityEngine.Random.Range(0, mTotalWeight);

            for (int i = 0; i < mWheel.Count; i++)
            {
                if (drawn >= mWheel[i].WinInterval)
                {
                    mPrizeId = mWheel[i].Name;
                    WinningPrizeIndex = i;
                }
                else { break; }
            }
            if (PrizeIsLocked(ResourceType.Cash, "Cash") ||
              PrizeIsLocked(ResourceType.SocialCoins, "VIPCoins") ||
                BoosterIsLocked())
            {
                SetWinningPrize();
            }
            SetPrizeQuantity();
        }

        /// <summary>
        /// Check if is locked for Tutorial
        /// </summary>
        /// <param name="resource"> the resource we want to lock </param>
        /// <param name="prizeId"> The prize id as name in Attributes table (Cash, VIPCoins, etc) </param>
        /// <returns></returns>
        private bool PrizeIsLocked(ResourceType resource, string prizeId)
        {
            return FTUEUtils.FTUEData.ResourceToBeLearned.Contains(resource) &&
                mWheel[WinningPrizeIndex].Name == prizeId;
        }

        /// <summary>
        /// Check if a booster is locked by the tutorial and returns true if it is
        /// </summary>
        /// <returns></returns>
        private bool BoosterIsLocked()
        {
            return !FTUEUtils.FTUEData.TacticalBoosterLearned.Get() &&
                (mWheel[WinningPrizeIndex].Name == "TimeBooster"
                || mWheel[WinningPrizeIndex].Name == "HelperBooster"
                || mWheel[WinningPrizeIndex].Name == "MultiplierBooster");
        }
        /// <summary>
        /// Get the proper quantity from the prize table, normal or mega
        /// </summary>
        private void SetPrizeQuantity()
        {
            FortuneWheelConfig.PrizeData data = mPrizeTable[mPrizeId];
            WinningPrizeQuantity = IsMegaWheel ? data.MegaQuantity : data.NormalQuantity;
        }

        /// <summary>
        /// Give the prize and save the game so there is no chance to cheat by resetting from 
        /// predictive text, loosing connection, etc
        /// </summary>
        private void GivePrizeAndSave(bool delayResources = true)
        {
            ResourcesView.ToggleResourceAnim(false);

            Dictionary<string, Action> prizes = new Dictionary<string, Action>()
            {
                { "VIPCoins",           ()=>{ GiveResources(ResourceType.SocialCoins,WinningPrizeQuantity, delayResources); } },
                { "Energy",             ()=>{ GiveResources(ResourceType.Energy,WinningPrizeQuantity, delayResources); } },
                { "Cash",               ()=>{ GiveResources(ResourceType.Cash,WinningPrizeQuantity, delayResources); } },
                { "Coffee",             ()=>{ SaveData.InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Small,WinningPrizeQuantity); } },
                { "Donut",              ()=>{ SaveData.InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Medium,WinningPrizeQuantity); } },
                { "Steak",              ()=>{ SaveData.InventoryData.AddInventoryItem(EconomyConfig.EnergyPackType.Large,WinningPrizeQuantity); } },
                { "TimeBooster",        ()=>{
                    TacticalBooster.AddBoosterToInventory(SaveData.BoosterInventory.TacticalBoosterType.Time, WinningPrizeQuantity);  } },
                { "HelperBooster",      ()=>{ TacticalBooster.AddBoosterToInventory(SaveData.BoosterInventory.TacticalBoosterType.Helper,WinningPrizeQuantity);  } },
                { "MultiplierBooster",  ()=>{ TacticalBooster.AddBoosterToInventory(SaveData.BoosterInventory.TacticalBoosterType.Multiplier,WinningPrizeQuantity);  } }
            };

            string prize = mWheel[WinningPrizeIndex].Name;

            mLastGivenPrize = prize;
            mLastGivenPrizeQuantity = WinningPrizeQuantity;

            if (IsMegaWheel && !FreeSecondSpinGiven)
                FreeSecondSpinGiven = true;

            prizes[prize]();
        }

        void GiveResources(ResourceType type, int quantity, bool delay)
        {
            ResourcesHelper.GiveResource(type, quantity, true, true);
            if (delay)
            {
                CoreEngine.CoroutineHelper.StartCoroutine(RemoveResourcesAfterDelay(type, quantity));
            }
            else
            {
                CancelMoneyPayload();
            }
        }

        IEnumerator RemoveResourcesAfterDelay(ResourceType type, int quantity)
        {
            yield return new WaitForSeconds(4);
            mPayload = ResourcesHelper.GiveResourceWithPayload(type, -quantity, false, false);
            ResourcesView.ToggleResourceAnim(true);
        }

        /// <summary>
        /// We know this is a mega wheel if we get to this point
        /// </summary>
        private void BuyMegaRewardWheel()
        {
            if (NetworkStatusWatcher.NetworkStatus != NetworkStatusWatcher.Status.Full)
            {
                InternetConnexionFailModel internetFailModel = new InternetConnexionFailModel();
                GUIManager.ShowUI<InternetConnexionFailView>(internetFailModel, _OnPurchaseFailed).Done();
            }
            else if (StoreWrapper.BillingSupported)
            {
                PurchaseWatcher.RegisterProductCallback(SecondSpinProductId, OnPurchaseCompleted);
                StoreWrapper.PurchaseProduct(SecondSpinProductId);
            }
            else
            {
                StoreUtils.ShowBillingNotSupported();
            }
        }

        private void BuyCashWheel(Transform wheelButton)
        {
            PaidSpin = true;
            int originalCash = TaldavexSingleton.Context.CurrentUser.Get().Cash.Get();
            int adjustedWheelPriceInCash = SwrveConfig.Get<FortuneWheelConfig>().WorldmapMegaWheelCashPrice;
            Vector3 from = ResourcesView.Instance.GetResourceIconPosition(ResourceType.Cash);
            ResourceTranslationFXGenerator.LaunchAnimationSequence(ResourceType.Cash, adjustedWheelPriceInCash, from,
                wheelButton.position, GiveMegaRewardWheel);
            ResourcesHelper.SpendResource(ResourceType.Cash, "WorldmapMegaWheel", adjustedWheelPriceInCash, 1, true);

        }

        private void OnPurchaseCompleted(string productId, PurchaseWatcher.ProductStatus status, string receip, string receipSignature)
        {
            if (status == PurchaseWatcher.ProductStatus.Success)
            {
                PaidSpin = true;
                FenteRaAnalytics.LogEvent("Roulette;LastPrizeBeforePaying",
                    new Dictionary<string, object>() { { "PrizeName", string.Format("{0}_{1}", mLastGivenPrize, mLastGivenPrizeQuantity) } });
                SaveData.MetricsData metricsData = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
                if (IsFiveStarsWheel)
                    metricsData.NumberOfMegaWheelBought.Value++;
                else
                    metricsData.NumberOfWorldmapMegaWheelBought.Value++;
                ResourcesHelper.LogPurchase(productId, 1, receip, ResourcesHelper.DexterCurrency.none, receipSignature);
                PurchaseWatcher.ClearProductCallback(SecondSpinProductId);
                GivePrizeAndSave();
                _OnMegaWheelConfirmed();
            }
            else
            {
                _OnPurchaseFailed();
            }
        }

        /// <summary>
        /// Gives an extra spin to the player
        /// </summary>
        private void GiveMegaRewardWheel()
        {
            GivePrizeAndSave();
            _OnMegaWheelConfirmed();
        }

        public void Dispose()
        {
            _OnMegaWheelConfirmed = null;
            _OnPurchaseFailed = null;

            if (ResourcesView.HasInstance)
            {
                Canvas cashCanvas = ResourcesView.Instance.mHUD.Cash.GetComponentInChildren<Canvas>();
                cashCanvas.overrideSorting = false;
            }
        }

        public void CancelMoneyPayload()
        {
            ResourcesView.ToggleResourceAnim(true);
            if (mPayload != null)
            {
                mPayload.Cancel();
                mPayload = null;
            }
        }

		public bool CanBuyReward()
		{
			if (IsFiveStarsWheel)
			{
				return true;
			}
			else
			{
                if (!FreeSecondSpinGiven)
                    return true;
                return TaldavexSingleton.Context.CurrentUser.Get().Cash.Get() >= SwrveConfig.Get<FortuneWheelConfig>().WorldmapMegaWheelCashPrice;
			}
		}
    }
}
