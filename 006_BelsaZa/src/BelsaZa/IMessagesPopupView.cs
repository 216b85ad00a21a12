/*
 * View contract for the messages popup with a single InitView call.
 */
namespace BelsaZa
{
    public interface IMessagesPopupView : IGUIView
    {
        void InitView ();
    }
}
