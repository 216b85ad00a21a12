/// <summary>
/// Names for what UnityAdsHelper.CanShowAd answers: NoAd is an ad the player may not see at all
/// (the button is hidden), as opposed to one that is only not loaded yet.
/// </summary>
public static class CanShowAdResult
{
    public const AdDisponibility NoAd = AdDisponibility.Hidden;
}
