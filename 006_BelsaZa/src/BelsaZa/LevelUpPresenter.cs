/*
 * Passes the model's level and animation destination to the level-up view once the view connects.
 */
namespace BelsaZa
{
    public class LevelUpPresenter : GUIPresenter
    {
        private ILevelUpView View { get { return mView as ILevelUpView; } }
        private ILevelUpModel Model { get { return mModel as ILevelUpModel; } }

        public override void OnViewConnected()
        {
            base.OnViewConnected();
            View.Initialize(Model.UserLevel, Model.AnimDestination);
        }        
    }
}
