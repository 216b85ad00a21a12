/*
 * Ad-slate loading screen LoadingView opens for the GeneralWhite loading type.
 */
namespace BelsaZa
{
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_GenericWhiteView:
		Loading_GenericAdvertisedView
	{
		
	}
}
