/*
 * Presenter for the tournament result screen. When the view connects, it calls the view's Init.
 * Otherwise it forwards the view's requests for tournament data, name, controller and icon
 * positions to the model, or closes the view as a GUIBaseView.
 */
using UnityEngine;

namespace BelsaZa
{
    public class TournamentResultPresenter : GUIPresenter
    {
        public TournamentResultPresenter()
        {
        }

        ITournamentResultView View { get { return mView as ITournamentResultView; } }
        ITournamentResultModel Model { get { return mModel as ITournamentResultModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Init();
        }

        public SaveData.TournamentData TournamentData()
        {
            return Model.TournamentData;
        }
        
        public string TournamentName()
        {
            return Model.TournamentName;
        }

        /// <summary>
        /// Passes the resource type on to the model, which asks its cached resources view.
        /// </summary>
        public Vector3 GetResourcePosition(ResourceType resourceType)
        {
            return Model.GetResourcePosition(resourceType);
        }

        public Vector3 GetMarketPosition()
        {
            return Model.GetMarketPosition();
        }

        public WorldMapController Controller()
        {
            return Model.Controller;
        }
        
        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }
}
