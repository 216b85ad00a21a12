namespace BelsaZa
{
	/// <summary>
	/// Generic black loading view that can show an ad slate.
	/// </summary>
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public sealed class Loading_GenericBlackView :
		Loading_GenericAdvertisedView
	{
		
	}
}
