/*
 * View contract for the resources bar. It is initialized from ResourcesPresenter.InitialValues,
 * updates experience, energy, cash and stars from old and current values, and shows a resource the
 * first time. It also registers click callbacks carrying the ResourceType that the model's
 * OnResourceClick takes.
 */
using System;

namespace BelsaZa
{
    public interface IResourcesView : IGUIView
    {
        float InactivityFeedbackDelay { set; }

        float InactivityAnimationsInterval { set; }

        void Initialize (ResourcesPresenter.InitialValues data);

        void OnExperienceChanged (int old, int current);

        void OnEnergyChanged (int old, int current);

        void OnCashChanged (int old, int current);

        void OnStarsChanged (int old, int current);

        void ShowResourceForTheFirstTime (ResourceType type);

        void RegisterOnResourceClick (Action<ResourceType> callback);

        void UnregisterOnResourceClick (Action<ResourceType> callback);

    }
}
