/*
 * Presenter that, once connected, sends the model's position and a copy of its sprite to the view
 * and then initializes the view. It also exposes TargetID and PreviewLength from the model and
 * passes AnimationCompleted back to it.
 */
namespace BelsaZa
{
    public class HO_PreviewObjectPresenter : GUIPresenter
    {
        private IHO_PreviewObjectView View
        {
            get { return mView as IHO_PreviewObjectView; }
        }

        private IHO_PreviewObjectModel Model
        {
            get { return mModel as IHO_PreviewObjectModel; }
        }

        public string TargetID
        {
            get
            {
                return Model.TargetID;
            }
        }

        public float PreviewLength
        {
            get
            {
                return Model.PreviewLength;
            }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            SetupView();
        }

        public void SetupView()
        {
            View.SetPosition(Model.Position);

            if (Model.Sprite != null)
            {
                // Instantiate gives the view its own Sprite object instead of the model's.
                View.SetSprite(UnityEngine.GameObject.Instantiate(Model.Sprite) as UnityEngine.Sprite);
            }

            // The model's sprite is cleared after use, so any later SetupView call sends no sprite
            // to the view.
            Model.Sprite = null;
            View.Initialize();
        }

        public void AnimationCompleted()
        {
            Model.AnimationCompleted();
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }
}
