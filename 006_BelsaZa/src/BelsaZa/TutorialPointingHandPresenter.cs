/*
 * On view connection, passes the model's pointing configuration to the view in one call.
 */
namespace BelsaZa
{
    using UnityEngine;

    public class TutorialPointingHandPresenter : GUIPresenter
    {
        private ITutorialPointingHandView View { get { return mView as ITutorialPointingHandView; } }
        private ITutorialPointingHandModel Model { get { return mModel as ITutorialPointingHandModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.SetupAppearance(Model.Config);
        }
    }
}
