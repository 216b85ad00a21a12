namespace BelsaZa
{
	/// <summary>
	/// Loading view for when you are coming from a kill screen.
	/// </summary>
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_FromKillView :
		BaseLoadingView
	{
		
	}
}
