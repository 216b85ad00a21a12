/*
 * Plain loading screen that LoadingView opens for the HoClueBlack type.
 */
namespace BelsaZa
{
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_HoClueBlackView : BaseLoadingView
	{
		
	}
}
