/*
 * Base contract that every view interface here extends; IGUIPresenter.ConnectView takes this type.
 */
namespace BelsaZa
{
    public interface IGUIView
    {
        void SetPresenter (IGUIPresenter presenter);

        void Dispose ();
    }
}
