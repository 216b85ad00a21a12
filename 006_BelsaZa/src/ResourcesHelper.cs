#define IAB_SWRVE_SERVER
using Taldavex.Conveyor.Bag;
using Taldavex.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameData;
using FenteRa.Analytics;

public class ResourcesHelper
{   
    private const double PSTOffset = -7;

    public enum DexterCurrency
    {
        cash,
        energy,
        none
    }

    public static void LogMultiplePurchase(string productName, string receipt, IDictionary<string, int> currencyInfos, string dataSignature)
    {
        SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
        float usdPrice = PriceTableManager.GetUSDPrice(productName);
        FenteRaAnalytics.InAppMultiplePurchase(productName, productName, currencyInfos, usdPrice, "USD", CurrentPlatform(), receipt, dataSignature);

        EndPurchase(usdPrice, productName, user);
    }

    public static void LogPurchase(string productName, int amount, string receipt, DexterCurrency currency, string dataSignature)
    {
        SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
        string curr;
        if (currency == DexterCurrency.none)
        {
            curr = string.Empty;
            amount = 0;
        }
        else
        {
            curr = currency.ToString();
        }
        float usdPrice = PriceTableManager.GetUSDPrice(productName);
        FenteRaAnalytics.InAppPurchase(productName, productName, curr, amount, usdPrice, "USD", CurrentPlatform(), receipt, dataSignature);

        EndPurchase(usdPrice, productName, user);
    }

    public static BaseResourcePayload GiveResourceWithPayload(ResourceType resType, int amount, bool delayedPayload = false, bool logCurrencyGiven = true)
    {
        Action<int> function = (int a) =>
        {
            UpdateQuests(resType, a);
        };
        
        if (logCurrencyGiven)
        {
            function += (int finalAmount) =>
            {              
                FenteRaAnalytics.CurrencyGiven(ResourceToCurrency(resType), finalAmount);
            };
        }

        if(delayedPayload)
        {
            return new ResourceDelayedPayload(GetUserResourceOfType(resType), amount, function);
        }
        else
        {
            return new ResourcePayload(GetUserResourceOfType(resType), amount, function);
        }
    }

    public static void GiveResource(ResourceType resType, int amount, bool saveUserData = false, bool logCurrencyGiven = true)
    {
        if (logCurrencyGiven && resType != ResourceType.Experience && resType != ResourceType.Star)
        {
            FenteRaAnalytics.CurrencyGiven(ResourceToCurrency(resType), amount);
        }
        Datum<int> res = GetUserResourceOfType(resType);
        res.Value += amount;
        UpdateQuests(resType, amount);
        ManageSaving(saveUserData);
    }

    public static BaseResourcePayload SpendResourceWithPayload(ResourceType resType, string itemPurchased, int itemCost, int quantity = 1, bool delayedPayload = false)
    {
        Action<int> function = (int finalAmount) =>
        {
            FenteRaAnalytics.ItemPurchase(itemPurchased, ResourceToCurrency(resType), -finalAmount, 1);
            UpdateTotalResourceUsed(resType, -finalAmount);
        };

        if (delayedPayload)
        {
            return new ResourceDelayedPayload(GetUserResourceOfType(resType), -itemCost * quantity, function);
        }
        else
        {
            return new ResourcePayload(GetUserResourceOfType(resType), -itemCost * quantity, function);
        }        
    }

    public static void SpendResource(ResourceType resType, string itemPurchased, int itemCost, int quantity = 1, bool saveUserData = false, bool sendAnalytics = true)
    {
        if (sendAnalytics && resType != ResourceType.Experience && resType != ResourceType.Star)
        {
            FenteRaAnalytics.ItemPurchase(itemPurchased, ResourceToCurrency(resType), itemCost, quantity);
        }
        Datum<int> res = GetUserResourceOfType(resType);
        res.Value -= itemCost * quantity;
        UpdateTotalResourceUsed(resType, itemCost * quantity);
        ManageSaving(saveUserData);
    }

    private static void UpdateTotalResourceUsed(ResourceType resType, int quantity)
    {
        SaveData.MetricsData metrics = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
        switch (resType)
        {
            case ResourceType.Cash:
                metrics.TotalRubyUsed.Value = metrics.TotalRubyUsed.Value + quantity;
                break;
            case ResourceType.Energy:
                metrics.TotalEnergyUsed.Value = metrics.TotalEnergyUsed.Value + quantity;
                break;
            case ResourceType.SocialCoins:
                metrics.TotalSocialCoinsUsed.Value = metrics.TotalSocialCoinsUsed.Value + quantity;
                break;
        }
    }

    private static void UpdateQuests(ResourceType resType, int amount)
    {
        QuestController.QuestAction actionResource = QuestController.QuestAction.None; 
        switch (resType)
        {
            case ResourceType.Cash:
                actionResource = QuestController.QuestAction.EarnCash;
                break;
            case ResourceType.SocialCoins:
                actionResource = QuestController.QuestAction.EarnCoins;
                break;
            case ResourceType.Experience:
                actionResource = QuestController.QuestAction.EarnXP;
                break;
            case ResourceType.Star:
                actionResource = QuestController.QuestAction.EarnStars;
                break;
        }

        if(actionResource != QuestController.QuestAction.None)
        {
            QuestController.SendAddEvent(actionResource, amount);
        }
    }

    public static Datum<int> GetUserResourceOfType(ResourceType resType)
    {
        SaveData.UserData user = TaldavexSingleton.Context.CurrentUser.Get();
        switch (resType)
        {
            case ResourceType.Cash:
                return user.Cash;
            case ResourceType.Energy:
                return user.Energy;
            case ResourceType.SocialCoins:
                return user.SocialCoins;
            case ResourceType.Experience:
                return user.Experience;
            case ResourceType.Star:
                return user.Stars;
        }

        Debug.LogWarning("GetUserResourceOfType function does not support this resource yet.");
        return null;
    }

    private static string ResourceToCurrency(ResourceType resType)
    {
        switch(resType)
        {
            case ResourceType.Cash:
                return "ruby";
            case ResourceType.Energy:
                return "energy";
            case ResourceType.SocialCoins:
                return "socialcoins";
            case ResourceType.Experience:
            case ResourceType.Star:
            default:
                Debug.LogWarning("[" + resType + "] doesn't have an associated Currency.");
                return string.Empty;
        }
    }

    private static void ManageSaving(bool save)
    {
        if (save)
        {
            TaldavexSingleton.Context.Save();
        }
    }

    private static void EndPurchase(float usdPrice, string productName, SaveData.UserData usr)
    {
        DateTime utcNow = DateTime.UtcNow;
        DateTime pstNow = utcNow.AddHours(ResourcesHelper.PSTOffset);

        Dictionary<string, object> userData = new Dictionary<string, object>() { 
            { "last_transaction_spent", usdPrice },
            { "last_transaction_iap", productName },
            { "last_transaction_date", string.Format("{0:0000}{1:00}{2:00}", pstNow.Year, pstNow.Month, pstNow.Day) }, 
            { "last_transaction_time", string.Format("{0:00}:{1:00}:{2:00}", pstNow.Hour, pstNow.Minute, pstNow.Second) }
        };

        if (!string.IsNullOrEmpty(NavigationController.CurrentCase))
        {
            SaveData.CaseData caseData = usr.GetCaseData(NavigationController.CurrentCase);
            caseData.Revenus.Value += usdPrice;
            caseData.IAPs.Value += 1;
            userData.Add(NavigationController.CurrentCase + "_revenue", caseData.Revenus.Value);
            userData.Add(NavigationController.CurrentCase + "_iaps", caseData.IAPs.Value);
        }

        Dictionary<string, int> iapTypeBought = usr.IAPTypeBought.Get();
        if(iapTypeBought.ContainsKey(productName))
        {
            iapTypeBought[productName] += 1;
        }
        else
        {
            iapTypeBought.Add(productName, 1);
        }
        usr.IAPTypeBought.Set(iapTypeBought);
        userData.Add("IAP_" + productName + "_bought", iapTypeBought[productName]);

        FenteRaAnalytics.SetUserData(userData);           

        TaldavexSingleton.Context.Save();
    }

    private static string CurrentPlatform()
    {
        #if UNITY_EDITOR
            string platform = "editor";
        #elif UNITY_ANDROID
            string platform = "android";
        #elif UNITY_IOS
            string platform = "ios";
        #else
            string platform = null;
        #endif
        return platform;
    }
}
