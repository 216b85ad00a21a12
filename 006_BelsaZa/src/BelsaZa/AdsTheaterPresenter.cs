/*
 * Wires the model's activate and deactivate callbacks to the view's enable and disable methods,
 * then initializes the view. The remaining methods forward view requests to the model.
 */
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

            Model.AssignActivateTheater(View.EnableTheater);
            Model.AssignDeactivateTheater(View.DisableTheater);

            // The callbacks are assigned first, so the UpdateStatus call inside Initialize reaches
            // the view.
            View.Initialize(Model.EnableLeft());
        }

        public void LaunchAd()
        {
            Model.LaunchAd();
        }

        public void UpdateStatus()
        {
            Model.UpdateStatus();
        }

        /// <summary>
        /// Checked again on each click in the enabled state, because it adds the controller's popup
        /// condition on top of availability.
        /// </summary>
        public bool CanShowAds()
        {
            return Model.CanShowAds();
        }
    }
}
