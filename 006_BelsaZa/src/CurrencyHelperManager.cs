using System;

/// <summary>
/// The store requests made for prices rather than for a purchase. RequestBillingSupport asks the
/// billing system to start (again) when prices are wanted and billing is not known to work; while
/// IsQueryingCurrency is set, the store strategies leave the inventory answers to this query.
/// </summary>
public static class CurrencyHelperManager
{
    public static event Action RequestBillingSupport = delegate { };

    /// <summary>
    /// Nothing in the game starts a currency-only query, so this stays false.
    /// </summary>
    public static bool IsQueryingCurrency { get; private set; }

    public static void AskBillingSupport()
    {
        RequestBillingSupport();
    }
}
