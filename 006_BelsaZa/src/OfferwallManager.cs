using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The offer wall, through Supersonic: the player does offers for credits, which the market
/// gives as rubies once the wall is closed.
/// </summary>
public static class OfferwallManager
{
    private const string CreditsKey = "credits";

    // The wrapper the offer wall was asked to start on; it is started once per wrapper.
    private static SupersonicWrapper sInitializedWrapper;

    /// <summary>
    /// The first ask starts the offer wall on the wrapper; it is ready once the SDK says so.
    /// </summary>
    public static bool IsOfferWallAvailable
    {
        get
        {
            if (SupersonicWrapper.Instance != null && sInitializedWrapper != SupersonicWrapper.Instance)
            {
                sInitializedWrapper = SupersonicWrapper.Instance;
                SupersonicWrapper.InitOfferwall();
            }
            return SupersonicWrapper.Instance != null && SupersonicWrapper.Instance.IsOfferwallReady;
        }
    }

    public static void ShowOfferwall(Action onClose)
    {
        SupersonicWrapper.ShowOfferwall(onClose);
    }

    /// <summary>
    /// Asks for the credits earned since the last ask; onCredits gets their number. A failed ask
    /// gives nothing.
    /// </summary>
    public static void FetchOfferWallRewards(Action<int> onCredits)
    {
        SupersonicWrapper.GetOfferwallCredits(
            (Dictionary<string, object> answer) =>
            {
                object credits;
                onCredits(answer.TryGetValue(CreditsKey, out credits) ? Convert.ToInt32(credits) : 0);
            },
            (string error) =>
            {
                Debug.LogWarning("Offer wall credits not received: " + error);
            });
    }
}
