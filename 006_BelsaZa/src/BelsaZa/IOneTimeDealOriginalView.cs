/*
 * View contract that sets prices and has OnItemBought, named like the model's event.
 */
namespace BelsaZa
{
    public interface IOneTimeDealOriginalView : IGUIView
    {
        void SetPrices ();
        void OnItemBought ();
    }
}
