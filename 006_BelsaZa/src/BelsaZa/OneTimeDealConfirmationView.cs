/*
 * Handles the two answers in the one-time deal confirmation dialog. Going back to the offer counts
 * a bring-back and closes only this dialog. Quitting marks the deal as offered, closes the offer
 * screen underneath, then closes this dialog.
 */
using SaveData;

namespace BelsaZa
{
  [GUIAttribute(typeof(OneTimeDealConfirmationPresenter))]
  public class OneTimeDealConfirmationView : GUIBaseView, IOneTimeDealConfirmationView
  {
    OneTimeDealConfirmationPresenter Presenter { get { return mPresenter as OneTimeDealConfirmationPresenter; } }

    public void BringBackOffer()
    {
      var metrics = TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData();
      ++metrics.HowManyTimesOneTimeDealBringBack.Value;

      OnCloseClicked();
    }

    public void ConfirmQuit()
    {
      TaldavexSingleton.Context.CurrentUser.Value.OneTimeDealBeenOffered.Set(true);

      Presenter.CloseParent();
      OnCloseClicked();
    }

    public void OnCloseClicked()
    {
      Presenter.Close();
    }
  }
}
