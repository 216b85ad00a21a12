/*
 * Saved counts of the three tactical booster kinds, each stored as an int datum under its own key
 * with a default of 0. Each public method maps the enum to its datum through GetBooster and then
 * reads it, changes it or subscribes to it. Remove refuses any withdrawal that would go below zero
 * and leaves the count unchanged.
 */
using System.Collections.Generic;
using Taldavex.Data;
using UnityEngine;

namespace SaveData
{
    public class BoosterInventory : DataComponent
    {
        public enum TacticalBoosterType
        {
            Time,
            Helper,
            Multiplier
        }

        public BoosterInventory(IDictionary<string, object> json = null) : base(json) { }

        private Datum<int> TimeBooster
        {
            get { return GetOrCreateCachedDatum(1, "TimeBooster", () => 0); }
        }
        private Datum<int> HelperBooster
        {
            get { return GetOrCreateCachedDatum(1, "HelperBooster", () => 0); }
        }
        private Datum<int> MultiplierBooster
        {
            get { return GetOrCreateCachedDatum(1, "MultiplierBooster", () => 0); }
        }

        private Datum<int> GetBooster(TacticalBoosterType boosterType)
        {
            switch (boosterType)
            {
                case TacticalBoosterType.Time:
                    return TimeBooster;
                case TacticalBoosterType.Helper:
                    return HelperBooster;
                case TacticalBoosterType.Multiplier:
                    return MultiplierBooster;
            }
            // Returned only for a value outside the three members, such as (TacticalBoosterType)5.
            return null;
        }

        public int Amount(TacticalBoosterType boosterType)
        {
            return GetBooster(boosterType).Get();
        }

        /// <summary>
        /// Neither the sign nor the bounds are checked, so a negative amount lowers the count.
        /// </summary>
        public void Add(TacticalBoosterType boosterType, int amount)
        {
            Debug.Log("Adding " + amount + " to [" + boosterType.ToString() + "]");
            GetBooster(boosterType).Value += amount;
        }

        public void Remove(TacticalBoosterType boosterType, int amount)
        {
            Datum<int> booster = GetBooster(boosterType);
            // Holding 2, removing 3 gives -1, so the method logs a warning and the count stays 2.
            // Removing 2 is allowed and leaves 0.
            if (booster.Value - amount < 0)
            {
                Debug.LogWarning("Not enough [" + boosterType.ToString() + "] booster in inventory.");
                return;
            }

            Debug.Log("Removing " + amount + " from [" + boosterType.ToString() + "]");
            booster.Value -= amount;
        }

        /// <summary>
        /// The callback is attached to the datum itself, so it fires for any change, including
        /// changes from Add and Remove. Unregister it with the same delegate.
        /// </summary>
        public void RegisterOnChange(TacticalBoosterType boosterType, Datum<int>.ChangedEventHandler callback)
        {
            Datum<int> booster = GetBooster(boosterType);
            booster.OnChanged += callback;
        }

        public void UnregisterOnChange(TacticalBoosterType boosterType, Datum<int>.ChangedEventHandler callback)
        {
            Datum<int> booster = GetBooster(boosterType);
            booster.OnChanged -= callback;
        }
    }
}
