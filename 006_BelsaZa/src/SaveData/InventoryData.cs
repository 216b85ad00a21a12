/*
 * Saved counts of small, medium and large energy packs, each an int datum with a default of 0.
 * AddEnergyItem changes a count by a signed quantity and stops it at zero. Unless the change comes
 * from a transaction, it reports the change to analytics, as currency given when the quantity is
 * positive and as an item purchase when it is negative. The static AddInventoryItem applies this
 * to the current user's inventory and can save afterwards.
 */
using System.Collections.Generic;
using FenteRa.Analytics;
using Taldavex.Data;
using Taldavex.Data.Custom;
using UnityEngine;

namespace SaveData
{
    public class InventoryData : DataComponent
    {
        public InventoryData(IDictionary<string, object> json = null) : base(json) { }

        public Datum<int> SmallEnergy
        {
            get { return GetOrCreateCachedDatum(1, "SmallEnergy", () => 0); }
        }

        public Datum<int> MediumEnergy
        {
            get { return GetOrCreateCachedDatum(1, "MediumEnergy", () => 0); }
        }

        public Datum<int> LargeEnergy
        {
            get { return GetOrCreateCachedDatum(1, "LargeEnergy", () => 0); }
        }

        public int GetEnergyItemAmount(EconomyConfig.EnergyPackType packType)
        {
            switch (packType)
            {
                case EconomyConfig.EnergyPackType.Small:
                    return SmallEnergy.Value;
                case EconomyConfig.EnergyPackType.Medium:
                    return MediumEnergy.Value;
                case EconomyConfig.EnergyPackType.Large:
                    return LargeEnergy.Value;
            }

            // An unsupported pack type logs a warning and counts as zero.
            Debug.LogWarning(string.Format("Type [{0}] unsupported", packType.ToString()));
            return 0;
        }

        public static void AddInventoryItem(EconomyConfig.EnergyPackType packType, int quantity, bool save = false)
        {
            // Zero returns at once, so no save happens either.
            if (quantity == 0) return;

            UserData data = TaldavexSingleton.Context.CurrentUser.Get();
            InventoryData inventory = data.GetInventoryData();
            inventory.AddEnergyItem(packType, quantity);

            if (save)
                TaldavexSingleton.Context.Save();
        }

        public void AddEnergyItem(EconomyConfig.EnergyPackType packType, int quantity, bool FromTransaction = false)
        {
            if (quantity == 0) return;
            string analyticsString = string.Empty;
            switch (packType)
            {
                case EconomyConfig.EnergyPackType.Small:
                    // Holding 3, a quantity of -5 gives -2, which is clamped to 0, while analytics
                    // still receives the full 5.
                    int finalSmall = Mathf.Clamp(SmallEnergy.Value + quantity, 0, int.MaxValue);
                    SmallEnergy.Value = finalSmall;
                    analyticsString = "small_energy";
                    break;
                case EconomyConfig.EnergyPackType.Medium:
                    int finalMedium = Mathf.Clamp(MediumEnergy.Value + quantity, 0, int.MaxValue);
                    MediumEnergy.Value = finalMedium;
                    analyticsString = "medium_energy";
                    break;
                case EconomyConfig.EnergyPackType.Large:
                    int finalLarge = Mathf.Clamp(LargeEnergy.Value + quantity, 0, int.MaxValue);
                    LargeEnergy.Value = finalLarge;
                    analyticsString = "large_energy";
                    break;
                // Other types change no count. Unless FromTransaction is set, analytics still runs
                // with an empty item string.
                default:
                    break;
            }
            // FromTransaction skips only the analytics reporting; the count has already changed.
            if (FromTransaction)
                return;

            if (quantity > 0)
            {
                FenteRaAnalytics.CurrencyGiven(analyticsString, quantity);
            }
            else
            {
                // Passes 1 and the positive count, so a quantity of -2 reports 2.
                FenteRaAnalytics.ItemPurchase("Energy", analyticsString, 1, -quantity);
            }
        }
    }
}
