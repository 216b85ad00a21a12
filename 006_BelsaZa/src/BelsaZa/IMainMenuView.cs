/*
 * View contract for the main menu, controlling Facebook display, OS share visibility and whether
 * Facebook can be clicked.
 */
namespace BelsaZa
{
    public interface IMainMenuView : IGUIView
    {
        void ShowFacebook ();

        void ShowOSShare(bool visible);

        void EnableFacebookClick (bool value);
    }
}
