namespace BelsaZa
{
	/// <summary>
	/// Loading view for minigames.
	/// </summary>
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_MinigameblackView : BaseLoadingView
	{
		
	}
}
