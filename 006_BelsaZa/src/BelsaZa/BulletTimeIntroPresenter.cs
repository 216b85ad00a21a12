/*
 * Presenter for the bullet-time intro GUI that casts the shared view and model to intro interfaces
 * and closes the GUI through the view.
 */
#region


#endregion

namespace BelsaZa
{
	public class BulletTimeIntroPresenter : GUIPresenter
	{
		private IBulletTimeIntroView View
		{
			get { return mView as IBulletTimeIntroView; }
		}

		private IBulletTimeIntroModel Model
		{
			get { return mModel as IBulletTimeIntroModel; }
		}

        public BulletTimeIntroPresenter()
		{
		}

		public override void OnViewConnected()
		{
			base.OnViewConnected();
		}

		/// <summary>
		/// The connected view must derive from GUIBaseView, or this cast yields null.
		/// </summary>
		public void Close()
		{
			(View as GUIBaseView).CloseGui();
		}
	}
}
