/*
 * View contract for the clarification brand popup, with no members of its own.
 */
namespace BelsaZa
{
    public interface IClarificationBrandView : IGUIView
    {
    }
}
