/*
 * View contract initialized with the ResourceType that ILackResourceModel.GetLackingResource
 * returns.
 */
namespace BelsaZa
{
    public interface ILackResourceView : IGUIView
    {
        void Initialize (ResourceType resourceType);
    }
}
