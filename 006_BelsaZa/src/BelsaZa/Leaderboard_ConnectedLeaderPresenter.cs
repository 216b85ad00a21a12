/*
 * Presenter for the leader panel. When a view connects, it hands the view the model's User entry,
 * and it passes the view's invite click on to the model, which sends it to its HoLaunchController.
 */
using Fentera.Core.GUI;
using static Taldavex.Request;
using Taldavex;
using Newtonsoft.Json;
using UnityEngine;

namespace BelsaZa
{
    public class Leaderboard_ConnectedLeaderPresenter : GUIPresenter
    {
        //============================================================================================================================

        #region Private API

        private ILeaderboard_ConnectedLeaderView View
        {
            get { return mView as ILeaderboard_ConnectedLeaderView; }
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
            // SetLeader reads fields on the entry, so the model must have been built with entries.
            // The two shorter Leaderboard_Model constructors leave User null.
            View.SetLeader(Model.User);

        }

        public void ShowInviteFriend()
        {
            // Leaderboard_Model calls its controller here, which is null after Dispose or with the
            // parameterless constructor.
            Model.ShowInviteFriend();
        }
        //============================================================================================================================

        #endregion
    }
}
