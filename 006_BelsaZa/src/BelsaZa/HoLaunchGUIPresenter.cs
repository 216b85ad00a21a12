/*
 * Presenter for the Ho launch screen. It reads the framework's stored view and model through the
 * launch interfaces, hides the view's buttons as soon as a view connects, and passes share
 * requests straight on to the model.
 */
using Fentera.Core.GUI;
using FenteraLau;
using CoreEngine.Social;
using Prot;

namespace BelsaZa
{
    public class HoLaunchGUIPresenter : GUIPresenter
    {
        //============================================================================================================================
        #region Private API

        private IHoLaunchGUIView View
        {
            get { return mView as IHoLaunchGUIView; }
        }

        private IHoLaunchGUIModel Model
        {
            get { return mModel as IHoLaunchGUIModel; }
        }

        //============================================================================================================================

        #endregion
        #region Public API


        //============================================================================================================================

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // Both views that use this presenter receive this call. HoLaunchGUIView hides its back
            // and launch objects, while HoLaunchInvisibleView's SetButtonsActive is empty.
            View.SetButtonsActive(false);

        }

        public void ShareFacebook()
        {
            // Model is an `as` cast, so it is null when the framework's model does not implement
            // IHoLaunchGUIModel.
            Model.ShareFacebook();
        }
        //============================================================================================================================

        #endregion
    }
}
