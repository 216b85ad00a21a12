namespace BelsaZa
{
	/// <summary>
	/// Presenter shared by the loading views.
	/// </summary>
	public class Loading_BasePresenter : GUIPresenter
	{
	}
}
