namespace BelsaZa
{
    /// <summary>
    /// Loading_ black screen view.
    /// </summary>
    [GUIAttribute(typeof(Loading_BasePresenter))]
    public class Loading_BlackScreenView : BaseLoadingView
    {
        
    }
}
