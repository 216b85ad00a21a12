/*
 * Presenter that casts the base view and model fields to the name-view and name-model interfaces;
 * when the view connects, it only runs the base behaviour.
 */
namespace BelsaZa
{
    public class GuiNamePresenter : GUIPresenter
    {
        public GuiNamePresenter()
        {
        }

        private IGuiNameView View { get { return mView as IGuiNameView; } }
        private IGuiNameModel Model { get { return mModel as IGuiNameModel; } }
        
        public override void OnViewConnected()
        {
            base.OnViewConnected();
        }

        public void DoSomething()
        {
            
        }
    }
}
