namespace BelsaZa
{
	/// <summary>
	/// Loading view for going to kill.
	/// </summary>
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_ToKillView : BaseLoadingView
	{
		
	}
}
