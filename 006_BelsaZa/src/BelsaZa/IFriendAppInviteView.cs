/*
 * View contract for the friend app invite popup, initialized with whether it is the base popup.
 */
namespace BelsaZa
{
    public interface IFriendAppInviteView : IGUIView
    {
        void Init (bool isBasePopup);
    }
}
