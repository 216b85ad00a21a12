/*
 * Holds the world map controller for the challenge-friend screen. When the view connects, the
 * presenter hands that controller to the view and locks the world map background from moving, and
 * Close shuts the view through its GUIBaseView base.
 */
using UnityEngine;

namespace BelsaZa
{
    public sealed class ChallengeFriendModel : IGUIModel, IChallengeFriendModel
    {
        public WorldMapController mWorldMapController;

        public ChallengeFriendModel(WorldMapController controller)
        {
            mWorldMapController = controller;
            // Dummy starts as an empty string rather than null.
            Dummy = string.Empty;
        }

        public string Dummy { get; set; }

        public void Dispose()
        {
        }

        public WorldMapController GetWorldMapController()
        {
            return mWorldMapController;
        }
    }

    public class ChallengeFriendPresenter : GUIPresenter
    {
        private IChallengeFriendView View { get { return mView as IChallengeFriendView; } }
        private IChallengeFriendModel Model { get { return mModel as IChallengeFriendModel; } }

        public ChallengeFriendPresenter()
        {
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            // The controller has to reach the view before the background lock is applied.
            View.SetWorldMapController(Model.GetWorldMapController());
            View.LockWorldMapBackgroundMovement();
        }

        public void DoSomething()
        {
        }

        public void Play()
        {
        }

        public void InviteFriend()
        {
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }
}
