/*
 * Dialog view whose GUIAttribute makes GUIManager attach a GUI_DialogPresenter; DoSomething
 * forwards to that presenter.
 */
namespace BelsaZa
{
    using UnityEngine;

    /// <summary>
    /// View instance for the GUI Dialog.
    /// </summary>
    [GUIAttribute(typeof(GUI_DialogPresenter))]
    public class GUI_DialogView : GUIBaseView, IGUI_DialogView
    {
        private GUI_DialogPresenter Presenter
        {
            get { return mPresenter as GUI_DialogPresenter; }
        }

        public string Dummy { get; set; }

        public void DoSomething()
        {
            Presenter.DoSomething();
        }
    }
}
