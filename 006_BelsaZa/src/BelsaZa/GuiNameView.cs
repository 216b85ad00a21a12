/*
 * View bound to GuiNamePresenter through the GUI attribute; DoSomething forwards straight to the
 * presenter, and Dummy is a plain stored string.
 */
using UnityEngine;

namespace BelsaZa
{
    [GUI(typeof(GuiNamePresenter))]
    public class GuiNameView : GUIBaseView, IGuiNameView
    {

        public GuiNameView() {}

        GuiNamePresenter Presenter { get { return mPresenter as GuiNamePresenter; } }
        
        
        public string Dummy { get; set; }

        public void DoSomething()
        {
            Presenter.DoSomething();
        }
    }
}
