/*
 * Base for in-game boosters. A tap runs OnBoosterActivation, which pays from inventory, then from
 * cash, and otherwise opens the market. A successful payment runs Boost, which disables the
 * button, logs analytics, reports achievements and plays the sound. Initialize must run first
 * because it supplies the view, button and cost that the rest uses. Subclasses override the type,
 * priority, name, Boost and ActivateBooster. Static helpers change the saved booster inventory.
 */
using System.Collections.Generic;
using UnityEngine;
using BelsaZa;

public class TacticalBooster : MonoBehaviour
{
    public ITacticalBoostersView mTacticalBoostersView;
    [SerializeField] private string mIconName = "Default";
    [SerializeField] private string mSoundName = "ButtonClickSound";
    protected TacticalBoosterButton mButton;
    /// <summary>
    /// mIsBoosterActive mirrors the button state. mIsUsable gates OnBoosterActivation and is set to
    /// false at the start of each attempt.
    /// </summary>
    protected bool mIsBoosterActive = true;
    private int mCost;
    private int mInventory;
    private bool mIsUsable = true;

    private enum SpentType
    {
        None,
        Inventory,
        Ruby,
        IAP
    }
    /// <summary>
    /// Records how the last activation was paid; it is reported as "transaction" in the used event.
    /// </summary>
    private SpentType mSpentType = SpentType.None;

    public string IconName
    {
        get
        {
            return mIconName;
        }
    }

    public string SoundName
    {
        get
        {
            return mSoundName;
        }
    }

    public int Cost
    {
        get
        {
            return mCost;
        }
    }

    public int Inventory
    {
        get
        {
            return mInventory;
        }
        set
        {
            mInventory = value;
        }
    }

    public bool IsHappyHoursAffected { get; set; }

    virtual public void Initialize(ITacticalBoostersView view, TacticalBoosterButton associatedButton, int cost)
    {
        mTacticalBoostersView = view;
        mButton = associatedButton;
        mCost = cost;
    }

    virtual public SaveData.BoosterInventory.TacticalBoosterType BoosterType()
    {
        return SaveData.BoosterInventory.TacticalBoosterType.Time;
    }

    virtual public int FeedbackPriority()
    {
        return 0;
    }

    public void OnBoosterActivation()
    {
        // In a time attack game, nothing happens while ElapsedTime is still zero.
        if (!mIsUsable || (HiddenObjectSceneController.CurrentGameType == HiddenObjectSceneController.GameType.TimeAttack && HiddenObjectSceneController.ElapsedTime == 0))
        {
            return;
        }

        // Cleared before paying so that a second tap is ignored; the callback given to ShowUI sets
        // it back to true.
        mIsUsable = false;
        if (TryToPayActivationCost())
        {
            Boost();
        }
        else
        {
            LockInputManager.DisableGameplayInput();
            MarketTacticalBoosterModel model = new MarketTacticalBoosterModel(OnMarketClose, this);
            GUIManager.ShowUI<MarketTacticalBoosterView>(model, () =>
            {
                mIsUsable = true;
                return;
            }).Done();
        }
    }

    /// <summary>
    /// Inventory is used first: one booster is removed and the data is saved. Otherwise, if Cash
    /// covers mCost, mCost cash is spent. Example: with inventory 0 and cost 25, cash of 30 spends
    /// 25, while cash of 20 returns false.
    /// </summary>
    private bool TryToPayActivationCost()
    {
        if (mInventory >= 1)
        {
            mSpentType = SpentType.Inventory;
            SaveData.BoosterInventory inventoryData = TaldavexSingleton.Context.CurrentUser.Get().GetBoosterData();
            inventoryData.Remove(BoosterType(), 1);
            TaldavexSingleton.Context.Save(false);
            return true;
        }
        else if (TaldavexSingleton.Context.CurrentUser.Get().Cash.Value >= mCost)
        {
            mSpentType = SpentType.Ruby;
            ResourcesHelper.SpendResource(ResourceType.Cash, BoosterTypeToString(), mCost, 1, false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Re-enables input. If the market purchase succeeded, the offer's cash amount is granted and
    /// Boost runs without charging mCost.
    /// </summary>
    private void OnMarketClose(bool hasPaid)
    {
        LockInputManager.EnableGameplayInput();
        if (hasPaid)
        {
            mSpentType = SpentType.IAP;
            ResourcesHelper.GiveResource(ResourceType.Cash, SwrveConfig.Get<BoosterOfferConfig>().CurrentAmount, true);
            Boost();
        }
    }

    /// <summary>
    /// Logs the passed purchase, grants the current offer's cash amount and saves.
    /// </summary>
    public static void TacticalBoosterConsumeFallback(PurchaseConsumeFallback.Purchase purchase)
    {
        ResourcesHelper.LogPurchase(purchase.ProductId, 0, purchase.OriginalJson, ResourcesHelper.DexterCurrency.none, dataSignature: purchase.Signature);
        ResourcesHelper.GiveResource(ResourceType.Cash, SwrveConfig.Get<BoosterOfferConfig>().CurrentAmount, true);
        TaldavexSingleton.Context.Save(false);
    }

    virtual protected string BoosterTypeToString()
    {
        return "Default";
    }

    virtual protected void Boost()
    {
        ActivateBooster(false);
        LogBoosterUsedEvent();
        UpdateTacticBoosterAchievements();
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(SoundName);
    }

    /// <summary>
    /// Acts only when the state changes, updating the button and mIsUsable together; subclasses
    /// override this to refuse changes.
    /// </summary>
    virtual public void ActivateBooster(bool active)
    {
        if (mIsBoosterActive != active)
        {
            mIsBoosterActive = active;
            mButton.SetUsable(active);
            mIsUsable = active;
        }
    }

    private void UpdateTacticBoosterAchievements()
    {
        AchievementManager.ReportCountAchievementById("usextacticboosterseasy", 1);
        AchievementManager.ReportCountAchievementById("usextacticboosters_step2", 1);
        AchievementManager.ReportCountAchievementById("usextacticboostersmedium", 1);
    }

    /// <summary>
    /// Tournament games log only a tournament event. Other games also increment the per-type use
    /// count in user metrics and send it as user data, for example Booster_Tactic_Time_Used.
    /// </summary>
    private void LogBoosterUsedEvent()
    {
        if (NavigationController.IsTournament)
        {
            FenteRaAnalytics.LogEvent("Tournament;BoosterUsed", GetPayload(true));

        }
        else
        {
            FenteRaAnalytics.LogEvent("Boosters;Tactic;Used", GetPayload(true));

            //set it as dexter metric
            int newValue = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().AddOneBoosterUseThenGetValue(BoosterTypeToString());

            string metric = string.Format("Booster_{0}_Used", BoosterTypeToString());
            Dictionary<string, object> metrics = new Dictionary<string, object>();
            metrics.Add(metric, newValue);
            FenteRaAnalytics.SetUserData(metrics);
        }
        
    }

    /// <summary>
    /// Tournament payloads leave out HO_Type and case; the transaction entry is added only when
    /// requested.
    /// </summary>
    private Dictionary<string, object> GetPayload(bool withConsumedInfo = false)
    {
        Dictionary<string, object> payload = new Dictionary<string, object>();

        payload.Add("Booster_Type", BoosterTypeToString());

        if (!NavigationController.IsTournament)
        {
            payload.Add("HO_Type", HiddenObjectSceneController.CurrentGameType.ToString());
            payload.Add("case", NavigationController.CurrentCaseNumber);
        }
        
        

        if (withConsumedInfo)
        {
            payload.Add("transaction", mSpentType.ToString());
        }

        return payload;
    }

    public string GetPayloadAsString()
    {
        return MiniJSON.Json.Serialize(GetPayload(false));
    }

    public void StopInactivityFeedback()
    {
        mButton.StopInactivityFeedback();
    }

    /// <summary>
    /// Adds to the saved inventory and saves unless saveData is false.
    /// </summary>
    public static void AddOneBoosterToInventory(SaveData.BoosterInventory.TacticalBoosterType boosterType, bool saveData = true)
    {
        AddBoosterToInventory(boosterType, 1, saveData);
    }

    public static void AddBoosterToInventory(SaveData.BoosterInventory.TacticalBoosterType boosterType, int quantity, bool saveData = true)
    {
        SaveData.BoosterInventory inventoryData = TaldavexSingleton.Context.CurrentUser.Get().GetBoosterData();
        inventoryData.Add(boosterType, quantity);
        if (saveData)
        {
            TaldavexSingleton.Context.Save(false);
        }
    }

    /// <summary>
    /// Always saves after removing one.
    /// </summary>
    public static void RemoveOneBoosterFromInventory(SaveData.BoosterInventory.TacticalBoosterType boosterType)
    {
        SaveData.BoosterInventory inventoryData = TaldavexSingleton.Context.CurrentUser.Get().GetBoosterData();
        inventoryData.Remove(boosterType, 1);
        TaldavexSingleton.Context.Save(false);
    }
}
