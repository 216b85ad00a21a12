/*
 * Presenter for the fullscreen popup, whose only action is closing the view. It keeps no state and
 * adds nothing to the base connection step.
 */
using Taldavex;
using Taldavex.Serializable.Client.Level;
using Taldavex.Serializable.Client.Team;
using Taldavex.Serializable.Client.Player;
using Taldavex.Serializable.Client.Content;
using CoreEngine.Framework;
using CoreEngine.Data;
using CoreEngine.UI;
using CoreEngine.App;
using BelsaZa;

namespace BelsaZa
{
    public class Facebook_FullscreenPopupPresenter : GUIPresenter
    {     
        private IFacebook_FullscreenPopupView View { get { return this.mView as IFacebook_FullscreenPopupView; } }
        
        private IFacebook_FullscreenPopupModel Model { get { return this.mModel as IFacebook_FullscreenPopupModel; } }
        
        public override void OnViewConnected()
        {
            base.OnViewConnected();
        }
        
        /// <summary>
        /// The view must derive from GUIBaseView to be closed here, because the cast is the only
        /// route to CloseGui.
        /// </summary>
        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }
}
