/*
 * Sets up the one-time deal screen when its view connects. It counts an appearance, subscribes to
 * the model's purchase event, shows the price, disables gameplay input, logs a shown event and
 * plays the opening sound through Init.
 */
using SaveData;

namespace BelsaZa
{
  public class OneTimeDealOriginalPresenter : GUIPresenter
  {
    public OneTimeDealOriginalPresenter()
    {
    }

    IOneTimeDealOriginalView View { get { return mView as IOneTimeDealOriginalView; } }
    IOneTimeDealOriginalModel Model { get { return mModel as IOneTimeDealOriginalModel; } }

    public override void OnViewConnected()
    {
      var metrics = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
      ++metrics.HowManyTimesOneTimeDealAppeared.Value;

      // The event is backed by a static delegate in OneTimeDealOriginalModel, so this handler also
      // receives purchases completed through the fallback path.
      Model.OnItemBought += OnItemBought;

      base.OnViewConnected();

      View.SetPrices();

      LockInputManager.DisableGameplayInput();
      LockInputManager.EnableGUIInput(false);

      FenteRaAnalytics.LogEvent("Markets;OneTimeDeal;Shown", null, FenteRa.Analytics.TargetedAnalytics.ALL);

      Model.Init();
    }

    public void OnItemBought()
    {
      View.OnItemBought();
    }

    public void AcceptOffer()
    {
      Model.AcceptOffer();
    }
  }
}
