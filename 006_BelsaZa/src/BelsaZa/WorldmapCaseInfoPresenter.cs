/*
 * Connects the case info popup to its model. When the view connects, the presenter pushes the
 * marker's current progress, subscribes the view to later progress changes, fills in the case
 * details and shows the untranslated warning when needed. Button handlers forward to the model and
 * play a click sound. Close unsubscribes the view before closing the GUI.
 */
using BelsaZa;

namespace BelsaZa
{
    public class WorldmapCaseInfoPresenter : GUIPresenter
    {
        private IWorldmapCaseInfoView View
        {
            get
            {
                return mView as IWorldmapCaseInfoView;
            }
        }

        private IWorldmapCaseInfoModel Model
        {
            get
            {
                return mModel as IWorldmapCaseInfoModel;
            }
        }

        public IWorldmapMarkerModel MarkerData
        {
            get
            {
                return Model.MarkerData;
            }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            // The initial state is set before subscribing, so the view is correct even if no
            // progress change ever arrives.
            View.SetState(MarkerData.DownloadProgress);
            // Subscribes the view; Close removes the subscription.
            MarkerData.DownloadProgressChangedEvent += View.SetState;
            View.DisplayCaseInfo(MarkerData);
            View.ShowNonTranslatedCaseWarning(!Model.MarkerData.Translated);
        }

        public void OnLaunchCase()
        {
            Model.LaunchCase();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ButtonClickSound");
        }

        public void OnDownloadCase()
        {
            Model.DownloadCase();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ButtonClickSound");
        }

        public void Close()
        {
            // Must mirror the subscription in OnViewConnected; without it the marker keeps calling
            // SetState on a closed view.
            MarkerData.DownloadProgressChangedEvent -= View.SetState;
            (View as GUIBaseView).CloseGui();
        }

        public void OnShareToggle(bool value)
        {
            Model.OnShareToggle(value);
        }
    }
}
