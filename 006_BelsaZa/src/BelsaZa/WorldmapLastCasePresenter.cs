/*
 * Presenter for the last-case popup: it forwards the Facebook click to the model and closes the
 * popup through its view.
 */
namespace BelsaZa
{
    public class WorldmapLastCasePresenter : GUIPresenter
    {
        private IWorldmapLastCaseView View
        {
            get
            {
                return mView as IWorldmapLastCaseView;
            }
        }

        private IWorldmapLastCaseModel Model
        {
            get
            {
                return mModel as IWorldmapLastCaseModel;
            }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
        }

        public void FacebookClicked()
        {
            Model.OpenFacebookPage();
        }

        /// <summary>
        /// The view must derive from GUIBaseView; otherwise the cast gives null and CloseGui
        /// throws.
        /// </summary>
        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }
}
