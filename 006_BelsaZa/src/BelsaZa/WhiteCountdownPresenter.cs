/*
 * Copies the model's countdown clip name to the view on connection, which the view's
 * AnimationLength needs before it can find the clip.
 */
using UnityEngine;

namespace BelsaZa
{
    public class WhiteCountdownPresenter : GUIPresenter
    {
        private IWhiteCountdownView View
        {
            get
            {
                return mView as IWhiteCountdownView;
            }
        }

        private IWhiteCountdownModel Model 
        {
            get 
            {
                return mModel as IWhiteCountdownModel;
            }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            // Runs after the base connection step; until this line runs, the view's name stays at
            // its empty default.
            View.CountdownAnimationName = Model.CountdownAnimationName;
        }
    }
}
