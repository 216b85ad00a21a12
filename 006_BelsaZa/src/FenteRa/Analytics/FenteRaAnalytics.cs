// Callers name the facade both as FenteRa.Analytics.FenteRaAnalytics and, without importing the
// namespace, as FenteRaAnalytics.
global using FenteRaAnalytics = FenteRa.Analytics.FenteRaAnalytics;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace FenteRa.Analytics
{
    /// <summary>
    /// The game's analytics facade. An event targeted at Events goes to the event service through
    /// SwrveWrapper.NamedEvent, with its parameters as strings; one targeted at AccessC is kept in
    /// the AccessC log, which is written out to the console in batches of FlushSize lines, or at
    /// once while ForceFlush is set.
    /// </summary>
    public static class FenteRaAnalytics
    {
        /// <summary>
        /// Batch size of the AccessC log: without ForceFlush, the line that brings the pending
        /// count to 20 writes out all 20 and empties the list.
        /// </summary>
        private const int FlushSize = 20;

        /// <summary>
        /// Lines logged but not yet written out; every add and every drain locks this list itself,
        /// so there is no separate lock object.
        /// </summary>
        private static readonly List<string> sPendingAccessCLines = new List<string>();
        private static bool sForceFlush;

        /// <summary>
        /// While set, each AccessC line is written out as soon as it is logged; setting it writes
        /// out what is pending.
        /// </summary>
        public static bool ForceFlush
        {
            get { return sForceFlush; }
            set
            {
                // Clearing the flag writes nothing out; pending lines then wait until the batch
                // fills again.
                sForceFlush = value;
                if (sForceFlush)
                {
                    Flush();
                }
            }
        }

        public static void LogEvent(string name, IDictionary<string, object> parameters = null, TargetedAnalytics target = TargetedAnalytics.All)
        {
            // target is a flags value, so each destination bit is tested on its own: All, ALL and
            // Both carry both bits and go to both places, and a value with neither bit logs
            // nothing.
            if ((target & TargetedAnalytics.Events) != 0)
            {
                // The event service gets the parameters as strings; a null parameter set is passed
                // on as null, not as an empty dictionary.
                SwrveWrapper.NamedEvent(name, ToStrings(parameters));
            }

            if ((target & TargetedAnalytics.AccessC) != 0)
            {
                LogAccessC(name, parameters);
            }
        }

        /// <summary>
        /// User properties; they go with an event named "UserData".
        /// </summary>
        public static void SetUserData(IDictionary<string, object> userData)
        {
            // With the default target, user data goes both to the event service and into the
            // AccessC log.
            LogEvent("UserData", userData);
        }

        public static void CurrencyGiven(string currency, int amount, TargetedAnalytics target = TargetedAnalytics.All)
        {
            LogEvent("CurrencyGiven", new Dictionary<string, object>
            {
                { "currency", currency },
                { "amount", amount }
            }, target);
        }

        public static void ItemPurchase(string item, string currency, int cost, int quantity)
        {
            LogEvent("ItemPurchase", new Dictionary<string, object>
            {
                { "item", item },
                { "currency", currency },
                { "cost", cost },
                { "quantity", quantity }
            });
        }

        public static void InAppPurchase(string productId, string productName, string currency, int amount, float price, string priceCurrency, string platform, string receipt, string signature)
        {
            LogEvent("InAppPurchase", new Dictionary<string, object>
            {
                { "product_id", productId },
                { "product_name", productName },
                { "currency", currency },
                { "amount", amount },
                { "price", price },
                { "price_currency", priceCurrency },
                { "platform", platform },
                { "receipt", receipt },
                { "signature", signature }
            });
        }

        public static void InAppMultiplePurchase(string productId, string productName, IDictionary<string, int> currencies, float price, string priceCurrency, string platform, string receipt, string signature)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "product_id", productId },
                { "product_name", productName },
                { "price", price },
                { "price_currency", priceCurrency },
                { "platform", platform },
                { "receipt", receipt },
                { "signature", signature }
            };
            // Each currency becomes its own parameter named after it: {"gold": 100} adds
            // currency_gold=100, in place of the single currency and amount pair that
            // InAppPurchase sends.
            foreach (KeyValuePair<string, int> currency in currencies)
            {
                parameters["currency_" + currency.Key] = currency.Value;
            }

            // Logged under the same event name as a single-currency purchase; only the parameter
            // keys tell the two apart.
            LogEvent("InAppPurchase", parameters);
        }

        private static Dictionary<string, string> ToStrings(IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                return null;
            }

            Dictionary<string, string> payload = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                // The invariant culture keeps numbers independent of the device locale, so a price
                // of 1.99 is always written with a dot; a null value becomes an empty string
                // rather than being left out.
                payload[parameter.Key] = parameter.Value == null ? string.Empty : System.Convert.ToString(parameter.Value, CultureInfo.InvariantCulture);
            }
            return payload;
        }

        private static void LogAccessC(string name, IDictionary<string, object> parameters)
        {
            // A line is the event name followed by space-separated key=value pairs, such as
            // "CurrencyGiven currency=gold amount=5"; the pairs come in dictionary enumeration
            // order.
            StringBuilder line = new StringBuilder(name);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> parameter in ToStrings(parameters))
                {
                    line.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
                }
            }

            lock (sPendingAccessCLines)
            {
                sPendingAccessCLines.Add(line.ToString());
            }

            // With ForceFlush set, each new line is written out at once; otherwise, a write
            // happens only once the batch is full.
            if (sForceFlush || sPendingAccessCLines.Count >= FlushSize)
            {
                Flush();
            }
        }

        private static void Flush()
        {
            string[] lines;
            // The lines are copied and the list is cleared under the lock, then logged outside it,
            // so Debug.Log never runs while the lock is held; lines added meanwhile wait for the
            // next flush.
            lock (sPendingAccessCLines)
            {
                lines = sPendingAccessCLines.ToArray();
                sPendingAccessCLines.Clear();
            }

            foreach (string line in lines)
            {
                // Every line reaches the Unity console with the "[Analytics] " prefix, one
                // Debug.Log call per line.
                Debug.Log("[Analytics] " + line);
            }
        }
    }
}
