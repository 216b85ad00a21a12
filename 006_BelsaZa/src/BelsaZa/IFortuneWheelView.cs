/*
 * View contract for the fortune wheel; Init's flag matches IFortuneWheelModel.IsMegaWheel, and
 * OnPurchaseFailed shares the model event's name.
 */
namespace BelsaZa
{
    public interface IFortuneWheelView : IGUIView
    {
        void Init (bool isMegaWheel);

        void StartWheel ();

        void HideMegaButton ();

        void OnPurchaseFailed ();

    }
}
