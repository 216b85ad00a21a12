/// <summary>
/// for the base interface of all GUI Presenters
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Every presenter gets both a model and a view; the hooks run once each is attached.
    /// </summary>
    public interface IGUIPresenter
    {
        void SetModel (IGUIModel model);

        void ConnectView (IGUIView view);

        void OnViewConnected ();

        void OnModelSet ();

        void Dispose ();
    }
}
