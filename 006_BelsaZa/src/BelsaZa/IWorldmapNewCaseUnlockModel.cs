using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Presentation model of the popup offering three ways to unlock a new case: social coins, real
/// money or waiting.
/// </summary>
public interface IWorldmapNewCaseUnlockModel : IDisposable, IGUIModel
{
    /// <summary>
    /// Occurs when close popup.
    /// </summary>
    event Action ClosePopup;

    /// <summary>
    /// False when the case lacks the user's language; the view's ShowTranslationWarning shows the
    /// matching warning.
    /// </summary>
    bool IsCaseTranslated { get; }

    /// <summary>
    /// Call when user click on unlock by social Coins button
    /// </summary>
    /// <param name="callback">Callback when button is clicked</param>
    void OnSocialCoinsClicked(Action<Action> callback);

    /// <summary>
    /// Call when user click on unlock by real money button
    /// </summary>
    void OnRealMoneyClicked();

    /// <summary>
    /// Call when user click on unlock by waiting button
    /// </summary>
    void OnWaitedClicked();

    /// <summary>
    /// RealMoneyCost Property.
    /// </summary>
    /// <value>RealMoneyCost.</value>
    float RealMoneyCost { get; }

    /// <summary>
    /// CashCost Property.
    /// </summary>
    /// <value>CachCost.</value>
    int CashCost { get; }

    /// <summary>
    /// TimerFinished Property.
    /// Permits to know if timer has finished or not.
    /// </summary>
    /// <value>Datetime.now is greater or not thant end date.</value>
    bool TimerFinished { get; }

    /// <summary>
    /// Time left until the wait unlock; read together with TimerFinished, which says whether it has
    /// run out.
    /// </summary>
    TimeSpan RemainingTime { get; }

    /// <summary>
    /// Call when closing animation is complete.
    /// Do not send close event if wasn't clicked on wait button
    /// </summary>
    void OnCloseComplete();
}
}
