using System;

/// <summary>
/// How a market is opened from outside the scene (an in-app message): the scene that can open
/// one registers how, and clears it when it leaves. No in-app message service in this build asks
/// for it.
/// </summary>
public static class MarketListenerHelper
{
    private static Action<ResourceType, Action> sOpenMarketCallback;

    public static void SetOpenMarketCallback(Action<ResourceType, Action> openMarket)
    {
        sOpenMarketCallback = openMarket;
    }

    public static void ClearOpenMarketCallback()
    {
        sOpenMarketCallback = null;
    }
}
