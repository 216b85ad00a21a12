/*
 * Model contract behind the resources bar. It exposes level, XP requirement and inactivity
 * timings, and returns the InitialValues that IResourcesView.Initialize takes. Callers can
 * register and unregister change handlers for experience, energy, cash and stars, plus a
 * first-appearance callback. The view has matching OnExperienceChanged, OnEnergyChanged,
 * OnCashChanged and OnStarsChanged methods taking old and current ints, and write-only setters for
 * the two inactivity values.
 */
using System;

namespace BelsaZa
{
    public interface IResourcesModel : IDisposable, IGUIModel
    {
        int PlayerLevel { get; }

        int NextLevelXpRequirement { get; }

        float InactivityFeedbackDelay { get; }

        float InactivityAnimationsInterval { get; }

        /// <summary>
        /// Takes a resource type and a cost.
        /// </summary>
        void FakeRemoveUserResource (ResourceType type, int cost);

        void RegisterOnExperienceChanged (Taldavex.Data.Datum<int>.ChangedEventHandler onChange);

        void RegisterOnEnergyChanged (Taldavex.Data.Datum<int>.ChangedEventHandler onChange);

        void RegisterOnCashChanged (Taldavex.Data.Datum<int>.ChangedEventHandler onChange);

        void RegisterOnStarsChanged (Taldavex.Data.Datum<int>.ChangedEventHandler onChange);

        void RegisterOnFirstResourceAppearance (Action<ResourceType> onAppearance);


        void UnregisterOnExperienceChanged (Taldavex.Data.Datum<int>.ChangedEventHandler onChange);

        void UnregisterOnEnergyChanged (Taldavex.Data.Datum<int>.ChangedEventHandler onChange);

        void UnregisterOnCashChanged (Taldavex.Data.Datum<int>.ChangedEventHandler onChange);

        void UnregisterOnStarsChanged (Taldavex.Data.Datum<int>.ChangedEventHandler onChange);

        void UnregisterOnFirstResourceAppearance (Action<ResourceType> onAppearance);

        ResourcesPresenter.InitialValues InitializeData ();

        void OnResourceClick (ResourceType type);

        /// <summary>
        /// Returns the seconds until the next energy gain as a double.
        /// </summary>
        double GetSecondsLeftToEnergyGain ();

        void EnableCheats ();

        void DisableCheats ();
    }
}
