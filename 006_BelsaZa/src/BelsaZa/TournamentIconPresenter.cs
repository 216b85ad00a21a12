/*
 * Presenter for the tournament and happy-hour icons. When the view connects, it shows or hides
 * each button from the model's flags and passes the live happy-hour time left and current event.
 * It also exposes the model's controller and tournament-ending callback to the view.
 */
namespace BelsaZa
{
    public class TournamentIconPresenter : GUIPresenter
    {
        public TournamentIconPresenter()
        {
        }

        ITournamentIconView View { get { return mView as ITournamentIconView; } }
        ITournamentIconModel Model { get { return mModel as ITournamentIconModel; } }
        
        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.ActivateTournamentButton(Model.IsTournamentActive);
            View.ActivateHappyHourButton(Model.IsHappyHourActive, Model.HappyHourTimeLeft, Model.GetHappyHourConfig());
        }

        public WorldMapController Controller()
        {
            return Model.Controller;
        }

        public void EndTournament()
        {
            Model.EndTournament();
        }
    }
}
