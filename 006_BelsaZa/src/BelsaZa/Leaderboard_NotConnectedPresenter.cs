using Fentera.Core.GUI;
using UnityEngine;

namespace BelsaZa
{
    /// <summary>
    /// Presenter for the not-connected leaderboard. It gives the view no data and only forwards
    /// invite requests.
    /// </summary>
    public class Leaderboard_NotConnectedPresenter : GUIPresenter
    {
        //============================================================================================================================

        #region Private API

        private ILeaderboard_NotConnectedView View
        {
            get { return mView as ILeaderboard_NotConnectedView; }
        }

        private ILeaderboard_Model Model
        {
            get { return mModel as ILeaderboard_Model; }
        }

        //============================================================================================================================

        #endregion
        #region Public API


        //============================================================================================================================

        public override void OnViewConnected()
        {
            base.OnViewConnected();
        }

        public void ShowInviteFriend()
        {
            // Needs a model built with a controller. The parameterless constructor leaves none to
            // forward to.
            Model.ShowInviteFriend();
        }
        //============================================================================================================================

        #endregion
    }
}
