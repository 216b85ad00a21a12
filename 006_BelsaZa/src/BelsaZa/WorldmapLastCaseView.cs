/*
 * Button handlers for the last-case popup; in mock mode the popup gets MockWorldmapLastCaseModel,
 * which only logs.
 */
using UnityEngine;
using NavigationControllerDefinition = NavigationController;

namespace BelsaZa
{
    [MockModel(typeof(MockWorldmapLastCaseModel))]
    [GUIAttribute(typeof(WorldmapLastCasePresenter))]
    public class WorldmapLastCaseView : GUIBaseView, IWorldmapLastCaseView
    {
        private WorldmapLastCasePresenter Presenter
        {
            get
            {
                return mPresenter as WorldmapLastCasePresenter;
            }
        }

        public void OnFacebookClicked()
        {
            // The page opens before the popup closes.
            Presenter.FacebookClicked();
            Presenter.Close();
        }

        public void OnCloseClicked()
        {
            Presenter.Close();
        }
    }
}
