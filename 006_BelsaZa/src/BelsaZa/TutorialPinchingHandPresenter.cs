/*
 * When the view connects, passes the model's position and direction to the view and picks the
 * mobile or desktop look. The arrows flip outward only for a mobile pinch out.
 */
namespace BelsaZa
{
	using UnityEngine;

	public class TutorialPinchingHandPresenter : GUIPresenter
	{
		private ITutorialPinchingHandView View { get { return mView as ITutorialPinchingHandView; } }
		private ITutorialPinchingHandModel Model { get  { return mModel as ITutorialPinchingHandModel; } }

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			View.SetAnchoredPosition(Model.HandPosition);
			View.SetupAppearance(PlatformConfig.IsMobile, !Model.IsPinchingOut);

			if(PlatformConfig.IsMobile && Model.IsPinchingOut)
			{
				View.SetArrowsPointingOutside();
			}
		}
	}
}
