namespace BelsaZa
{
    /// <summary>
    /// Quest Progress presenter class.
    /// </summary>
    public class QuestProgressPresenter : GUIPresenter
    {
        #region PROPERTIES
        private IQuestProgressView View
        {
            get { return mView as IQuestProgressView; }
        }

        /// <summary>
        /// Property casting the mModel variable to specified type.
        /// </summary>
        private IQuestProgressModel Model
        {
            get { return mModel as IQuestProgressModel; }
        }
        #endregion

        #region GUIPresenter
        public override void OnViewConnected()
        {
            base.OnViewConnected();

            // Quest slots are filled only once the view finishes opening.
            View.OnOpenComplete += View.FillQuestInfo;
        }
        #endregion

        #region PUBLIC
        public void DoSomething()
        {

        }
        #endregion
    }
}
