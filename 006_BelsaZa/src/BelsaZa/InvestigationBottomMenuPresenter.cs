/*
 * Passes the bottom menu's button actions on to the model, one model call per public method, with
 * no state of its own.
 */
namespace BelsaZa
{
    public class InvestigationBottomMenuPresenter : GUIPresenter
    {
        private IInvestigationBottomMenuView View
        {
            get { return mView as IInvestigationBottomMenuView; }
        }
        
        /// <summary>
        /// The as cast gives null when mModel is some other type, so each forwarding method below
        /// would then throw.
        /// </summary>
        private IInvestigationBottomMenuModel Model
        {
            get { return mModel as IInvestigationBottomMenuModel; }
        }

        public void LoadWorldMap()
        {
            Model.LoadWorldmap();
        }

        public void OpenMarket()
        {
            Model.OpenMarket();
        }

        public void OpenOption()
        {
            Model.OpenOption();
        }

        public void OnDailyQuestClicked()
        {
            Model.OnDailyQuestClicked();
        }
    }
}
