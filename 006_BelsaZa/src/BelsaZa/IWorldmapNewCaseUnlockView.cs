using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// IWorldmapNewCaseUnlockView interface.
/// </summary>
public interface IWorldmapNewCaseUnlockView : IGUIView
{
    /// <summary>
    /// Call when user click on unlock by social Coins button.
    /// </summary>
    void OnSocialCoinsClicked();

    /// <summary>
    /// Call when user click on close.
    /// </summary>
    void OnCloseClicked();

    /// <summary>
    /// Cost shown on the social coins button, as a whole number of coins.
    /// </summary>
    void SetCost(int socialCoin);

    /// <summary>
    /// Starts the periodic refresh of the waiting countdown.
    /// </summary>
    void StartUpdate();

    /// <summary>
    /// Shows or hides the non-translated case warning.
    /// </summary>
    void ShowTranslationWarning(bool show);
}
}
