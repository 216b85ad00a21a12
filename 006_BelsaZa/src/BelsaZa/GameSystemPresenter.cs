/*
 * Presenter that turns gameplay input off once its view is connected and back on at its first
 * Dispose; mDisposed keeps further Dispose calls from re-enabling it again, and Close asks the
 * view to close itself.
 */
namespace BelsaZa
{
    using UnityEngine;

    /// <summary>
    /// Interactor interface for the GUI Dialog.
    /// </summary>
    public class GameSystemPresenter : GUIPresenter
    {
        private IGameSystemView View
        {
            get { return mView as IGameSystemView; }
        }

        private IGameSystemModel Model
        {
            get { return mModel as IGameSystemModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            LockInputManager.DisableGameplayInput();
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }

        private bool mDisposed = false;
        protected override void Dispose(bool disposing)
        {
            if(!mDisposed)
            {
                LockInputManager.EnableGameplayInput();
                mDisposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
