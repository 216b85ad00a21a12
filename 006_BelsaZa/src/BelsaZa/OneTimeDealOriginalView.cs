/*
 * Shows the one-time deal and its price, and handles accept, decline and close. Every close path
 * ends in Close, which turns back on the gameplay input that the presenter disabled.
 */
using UnityEngine.UI;

using SaveData;

using UnityEngine;

using Taldavex;
using FenteRa.Analytics;

using CoreEngine;
using CoreEngine.Sound;

namespace BelsaZa
{
  [GUIAttribute(typeof(OneTimeDealOriginalPresenter))]
  public class OneTimeDealOriginalView : GUIBaseView, IOneTimeDealOriginalView
  {
    [SerializeField]
    Text mOriginalPrice;

    bool mDeclinedOnce = false;

    bool mIsClosing = false;

    OneTimeDealOriginalPresenter Presenter { get { return mPresenter as OneTimeDealOriginalPresenter; } }

    public OneTimeDealOriginalView()
    {
    }

    public void Start()
    {
    }

    public void SetPrices()
    {
      var info = PriceTableManager.GetCultureInfo();
      var productId = SwrveConfig.Get<OneTimeDealConfig>().productId;

      // Uses the currency format specifier in the price table's culture; for example, 4.99 in
      // en-US becomes $4.99.
      mOriginalPrice.text = PriceTableManager.GetPrice(productId).ToString("C", info);
    }

    public void OnCloseClicked()
    {
      // Stops repeated close clicks. Only this path sets the flag.
      if (mIsClosing)
        return;

      mIsClosing = true;
      Close();
    }

    public void AcceptOffer()
    {
      Presenter.AcceptOffer();
    }

    public void DeclineOffer()
    {
      // The first decline opens a confirmation dialog with Close as its confirm action. A second
      // decline marks the deal as offered and closes straight away.
      if (!mDeclinedOnce)
      {
        var error = new OneTimeDealConfirmationModel(Close);
        GUIManager.ShowUI<OneTimeDealConfirmationView>(error, () => { }, true, null, true, false).Done();
        mDeclinedOnce = true;
      }
      else
      {
        TaldavexSingleton.Context.CurrentUser.Value.OneTimeDealBeenOffered.Set(true);
        Close();
      }
    }

    public void OnItemBought()
    {
      Close();
    }

    void Close()
    {
      LockInputManager.EnableGameplayInput();
      CloseGui();
    }
  }
}
