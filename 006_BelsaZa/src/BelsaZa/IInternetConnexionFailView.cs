/*
 * View contract for the connection failure popup, whose one member sets the description text.
 */
namespace BelsaZa
{
    public interface IInternetConnexionFailView : IGUIView
    {
        void SetDescription (string description);
    }
}
