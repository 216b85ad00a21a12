/*
 * Holds the resources view and resource translation controller given at construction and hands
 * them back through its getters; Dispose drops both references.
 */
using System;

namespace BelsaZa
{
    public sealed class BoostEnergyBarModel : IDisposable, IGUIModel, IBoostEnergyBarModel
    {
        private ResourcesView mResourcesView;
        private IResourceTranslationController mController;

        public BoostEnergyBarModel(ResourcesView resourcesView, IResourceTranslationController controller)
        {
            mResourcesView = resourcesView;
            mController = controller;
        }

        public IResourceTranslationController GetController()
        {
            return mController;
        }

        public ResourcesView GetResourcesView()
        {
            return mResourcesView;
        }

        public void Dispose()
        {
            // After Dispose both getters return null, so the model must not be read once disposed.
            mResourcesView = null;
            mController = null;
        }
    }
}
