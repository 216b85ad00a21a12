/*
 * View contract for the market popup: initialize, refresh items, update inventory quantity, and
 * react to close or lack of cash.
 */
namespace BelsaZa
{
    public interface IMarketPopUpView : IGUIView
    {
        void InitView ();

        void RefreshMarketItems ();

        void UpdateInventoryQuantity ();

        void OnCloseClicked ();

        void OnNotEnoughCash ();
    }
}
