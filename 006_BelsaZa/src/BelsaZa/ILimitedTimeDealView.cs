/*
 * View contract initialized with the ConversionDeal.DealItem that the model's Deal property
 * exposes.
 */
namespace BelsaZa
{
    public interface ILimitedTimeDealView : IGUIView
    {
        void Init (ConversionDeal.DealItem deal);
    }
}
