/*
 * Presenter for the clue-found popup. When the view connects, it passes the model's clue name,
 * sprite and sprite name to the view's Init, and it closes the view on request.
 */
namespace BelsaZa
{
    public class ClueFoundPresenter : GUIPresenter
    {
        private IClueFoundView View
        {
            get { return mView as IClueFoundView; }
        }

        private IClueFoundModel Model
        {
            get { return mModel as IClueFoundModel; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Init(Model.ClueName, Model.ClueSprite, Model.SpriteName);
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }
}
