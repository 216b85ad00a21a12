/*
 * View contract for the one-time deal confirmation, with no members of its own.
 */
namespace BelsaZa
{
    public interface IOneTimeDealConfirmationView : IGUIView
    {
    }
}
