/*
 * Plain loading screen that LoadingView opens for the HoLaunchWhite type.
 */
namespace BelsaZa
{
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_HoLaunchWhiteView : BaseLoadingView
	{
		
	}
}
