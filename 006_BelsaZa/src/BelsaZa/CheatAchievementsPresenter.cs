/*
 * Presenter for the achievements cheat screen: once its view connects it hands the model's
 * GameAchievements to the view, and Close shuts that view.
 */
namespace BelsaZa
{
	public class CheatAchievementsPresenter : GUIPresenter
	{
		private ICheatAchievementsView View
		{
			get		{ return mView as ICheatAchievementsView; }
		}

		private ICheatAchievementsModel Model
		{
			get		{ return mModel as ICheatAchievementsModel; }
		}

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			View.Init( Model.GameAchievements );
		}

		public void Close()
		{
			( View as GUIBaseView ).CloseGui();
		}
	}
}
