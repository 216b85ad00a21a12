/*
 * Copies the model's message, title and optional picture into the view when connected, and keeps
 * gameplay input disabled until the first Dispose. Close fires the model's CloseEvent before
 * asking the view to close.
 */
namespace BelsaZa
{
    using UnityEngine;
    using DarkTonic.MasterAudio;

    /// <summary>
    /// Interactor interface for the GUI Dialog.
    /// </summary>
    public class GenericMessagePresenter : GUIPresenter
    {
        private IGenericMessageView View
        {
            get { return mView as IGenericMessageView; }
        }

        private IGenericMessageModel Model
        {
            get { return mModel as IGenericMessageModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Message = Model.Message;
            View.Title = Model.Title;
            // A null picture leaves the prefab's own sprite in place.
            if (Model.Picture != null)
            {
                View.Picture = Model.Picture;
            }
            LockInputManager.DisableGameplayInput();
        }

        public void Close()
        {
            Model.Close();
            (View as GUIBaseView).CloseGui();
        }

        private bool mDisposed = false;
        protected override void Dispose(bool disposing)
        {
            // Ensures gameplay input is re-enabled only once, even if Dispose runs more than once.
            if(!mDisposed)
            {
                LockInputManager.EnableGameplayInput();
                mDisposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
