/*
 * View contract for the offer wall screen, with no members of its own.
 */
namespace BelsaZa
{
    public interface IOfferWallView : IGUIView
    {
    }
}
