/*
 * View contract for the offer wall reward: start, resources given, and close.
 */
namespace BelsaZa
{
    public interface IOfferWallRewardView : IGUIView
    {
        void OnResourcesGiven ();

        void Close ();

        void OnStart ();
    }
}
