/*
 * Forwards the confirmation dialog's choices. CloseParent runs the model's stored action, which
 * OneTimeDealOriginalView supplies as its own Close. Close shuts only this dialog.
 */
namespace BelsaZa
{
  public class OneTimeDealConfirmationPresenter : GUIPresenter
  {
    public OneTimeDealConfirmationPresenter()
    {
    }

    IOneTimeDealConfirmationView View { get { return mView as IOneTimeDealConfirmationView; } }
    IOneTimeDealConfirmationModel Model { get { return mModel as IOneTimeDealConfirmationModel; } }

    public override void OnViewConnected()
    {
      base.OnViewConnected();
    }

    public void CloseParent()
    {
      Model.CloseParent();
    }

    public void Close()
    {
      (View as GUIBaseView).CloseGui();
    }
  }
}
