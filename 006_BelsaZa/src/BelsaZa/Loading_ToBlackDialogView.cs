namespace BelsaZa
{
	/// <summary>
	/// Loading view that goes to the dialog scene.
	/// </summary>
	[GUIAttribute(typeof(Loading_BasePresenter))]
	public class Loading_ToBlackDialogView :
		BaseLoadingView
	{

	}
}
