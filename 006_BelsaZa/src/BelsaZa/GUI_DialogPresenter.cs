/*
 * Dialog presenter that reaches the base mView and mModel through the dialog interfaces;
 * DoSomething, which the view forwards to, is empty.
 */
namespace BelsaZa
{
    /// <summary>
    /// Interactor interface for the GUI Dialog.
    /// </summary>
    public class GUI_DialogPresenter : GUIPresenter
    {
        private IGUI_DialogView View
        {
            get { return mView as IGUI_DialogView; }
        }

        private IGUI_DialogModel Model
        {
            get { return mModel as IGUI_DialogModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
        }

        public void DoSomething()
        {
        }
    }
}
