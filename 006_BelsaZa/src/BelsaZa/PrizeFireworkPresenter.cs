/*
 * Copies the model's paid flag, icon and quantity into the view and plays its sounds. It then
 * hooks CloseGui to the view's open-complete event, so the firework closes itself once opening
 * finishes.
 */
namespace BelsaZa
{
  public class PrizeFireworkPresenter : GUIPresenter
  {
    public PrizeFireworkPresenter()
    {
    }

    IPrizeFireworkView View { get { return mView as IPrizeFireworkView; } }
    IPrizeFireworkModel Model { get { return mModel as IPrizeFireworkModel; } }

    public override void OnViewConnected()
    {
      base.OnViewConnected();

      View.SetAsPaid(Model.IsPaid);
      View.Icon = Model.Icon;
      View.Quantity = Model.Quantity;
      View.PlaySound();

      (View as GUIBaseView).OnOpenComplete += (View as GUIBaseView).CloseGui;
    }
  }
}
