/*
 * Presenter for the follower leaderboard panel. When a view connects, it gives the view the
 * model's User and Other entries. View and Model are `as` casts of framework fields and are null
 * when those do not implement the interfaces.
 */
using Fentera.Core.GUI;
using UnityEngine;

namespace BelsaZa
{
    public class Leaderboard_ConnectedFollowerPresenter : GUIPresenter
    {
        //============================================================================================================================

        #region Private API

        private ILeaderboard_ConnectedFollowerView View
        {
            get { return mView as ILeaderboard_ConnectedFollowerView; }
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

            // The view's Init reads fields on both entries. Only Leaderboard_Model's
            // three-argument constructor sets User and Other, and the other constructors leave
            // them null.
            View.Init(Model.User, Model.Other);

        }

        //============================================================================================================================

        #endregion
    }
}
