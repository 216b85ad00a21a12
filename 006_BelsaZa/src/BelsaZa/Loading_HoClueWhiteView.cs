/*
 * Plain loading screen that LoadingView opens for the HoClueWhite type.
 */
namespace BelsaZa
{
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_HoClueWhiteView : BaseLoadingView
	{
	}
}
