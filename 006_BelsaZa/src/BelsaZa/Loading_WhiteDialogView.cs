namespace BelsaZa
{
	/// <summary>
	/// Loading screen for the white dialog transition.
	/// </summary>
	[GUIAttribute(typeof(Loading_BasePresenter))]
	/// <summary>
	/// Loading view for when going to the dialog scene with a white loading screen.
	/// </summary>
	public class Loading_WhiteDialogView : BaseLoadingView
	{
		
	}
}
