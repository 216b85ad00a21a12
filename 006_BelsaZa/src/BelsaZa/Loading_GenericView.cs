namespace BelsaZa
{
	/// <summary>
	/// Loading view for general usage.
	/// </summary>
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_GenericView : BaseLoadingView
	{
		
	}
}
