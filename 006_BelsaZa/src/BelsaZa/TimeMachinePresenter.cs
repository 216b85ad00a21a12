/*
 * Presenter for the time machine screen; its only action, Close, closes the connected view as a
 * GUIBaseView.
 */
namespace BelsaZa
{
    public class TimeMachinePresenter : GUIPresenter
    {
        public TimeMachinePresenter()
        {
        }

        ITimeMachineView View { get { return mView as ITimeMachineView; } }
        ITimeMachineModel Model { get { return mModel as ITimeMachineModel; } }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }
    }
}
