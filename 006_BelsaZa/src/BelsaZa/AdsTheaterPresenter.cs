namespace BelsaZa
{
    using UnityEngine;
    using UnityEngine.UI;

    public class AdsTheaterPresenter : GUIPresenter
    {
        private IAdsTheaterView View
        {
            get { return mView as IAdsTheaterView; }
        }

        private IAdsTheaterModel Model
        {
            get { return mModel as IAdsTheaterModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            // The view initializes before the callbacks are assigned, so the UpdateStatus call
            // inside Initialize hits the model's no-op defaults.
            View.Initialize(Model.EnableLeft());

            Model.AssignActivateTheater(View.EnableTheater);
            Model.AssignDeactivateTheater(View.DisableTheater);
        }

        public void LaunchAd()
        {
            Model.LaunchAd();
        }

        public void UpdateStatus()
        {
            Model.UpdateStatus();
        }

        public bool CanShowAds()
        {
            return Model.CanShowAds();
        }
    }
}
