/*
 * View contract for the loading screen, which closes and changes or toggles its tips.
 */
namespace BelsaZa
{
    public interface ILoadingView : IGUIView
    {
        void Close ();

        void ChangeTips ();

        void ToggleTips ();
    }
}
