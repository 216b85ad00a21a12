/*
 * Plain loading screen that LoadingView opens for the HoLaunchBlack type.
 */
namespace BelsaZa
{
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_HoLaunchBlackView :
		BaseLoadingView
	{

	}
}
