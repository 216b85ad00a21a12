/*
 * View whose GUIAttribute makes GUIManager attach a GameSystemPresenter; a close click is handed
 * to that presenter.
 */
namespace BelsaZa
{
    using UnityEngine;

    /// <summary>
    /// View instance for the GUI Dialog.
    /// </summary>
    [GUIAttribute(typeof(GameSystemPresenter))]
    public class GameSystemView : GUIBaseView, IGameSystemView
    {
        private GameSystemPresenter Presenter
        {
            get { return mPresenter as GameSystemPresenter; }
        }

        public void OnCloseClicked()
        {
            Presenter.Close();
        }
    }
}
