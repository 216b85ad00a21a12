namespace BelsaZa
{
	/// <summary>
	/// Loading screen for minigames that shows a white screen.
	/// </summary>
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_MinigameWhiteView : BaseLoadingView
	{
		
	}
}
