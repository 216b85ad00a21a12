/*
 * Boost energy bar model exposing a resource translation controller and a ResourcesView.
 */
using BelsaZa;

namespace BelsaZa
{
	public interface IBoostEnergyBarModel : IGUIModel
	{
		IResourceTranslationController GetController();

		ResourcesView GetResourcesView();
	}
}
