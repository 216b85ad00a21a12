/*
 * Connects a resources model to its view. Once the view connects, it fills the view from the model
 * and copies the inactivity timings. It then wires model change events to view handlers and view
 * clicks to the model, and enables cheats. Dispose reverses the wiring and disables cheats once.
 * The view's Close reaches back through Close to shut the GUI.
 */
using Taldavex.GUI;
using System.Collections.Generic;
using BelsaZa.Cheats;
using Taldavex.MVP;
using Taldavex.Localization;

namespace BelsaZa
{
    public sealed class ResourcesPresenter : GUIPresenter
    {
        private bool mDisposing = false;

        /// <summary>
        /// Start-up data handed to the view's Initialize. Only the two dictionaries are created
        /// here; the lists stay null unless filled, and the view treats a null list as nothing to
        /// hide.
        /// </summary>
        public class InitialValues
        {
            public int Level;
            public List<ResourceType> InvisibleResourceBars;
            public List<ResourceType> InvisiblePhantoms;
            public List<ResourceType> NonAutoUpdatedBars;
            public Dictionary<ResourceType, int> ResourceStartingValues;
            public Dictionary<ResourceType, int> ResourceStartingMaximums;
            public bool IsInteractable;

            public InitialValues()
            {
                ResourceStartingValues = new Dictionary<ResourceType, int>();
                ResourceStartingMaximums = new Dictionary<ResourceType, int>();
            }
        }

        /// <summary>
        /// Cast with as, so this is null when no view is attached or the view does not implement
        /// IResourcesView; UnregisterCallbacks checks for that null.
        /// </summary>
        private IResourcesView View
        {
            get { return mView as IResourcesView; }
        }

        private IResourcesModel Model
        {
            get { return mModel as IResourcesModel; }
        }

        public int PlayerLevel
        {
            get { return Model.PlayerLevel; }
        }

        public int NextLevelXpRequirement
        {
            get { return Model.NextLevelXpRequirement; }
        }

        public override void OnViewConnected()
        {
            base.OnViewConnected();

            // Initialize runs before the two timing setters, so the idle coroutine it starts has
            // already begun its first wait using the view's default delay.
            View.Initialize(Model.InitializeData());
            View.InactivityFeedbackDelay = Model.InactivityFeedbackDelay;
            View.InactivityAnimationsInterval = Model.InactivityAnimationsInterval;

            RegisterCallbacks();

            Model.EnableCheats();
        }

        public double GetSecondsLeftToEnergyGain()
        {
            return Model.GetSecondsLeftToEnergyGain();
        }

        private void RegisterCallbacks()
        {
            Model.RegisterOnExperienceChanged(View.OnExperienceChanged);
            Model.RegisterOnEnergyChanged(View.OnEnergyChanged);
            Model.RegisterOnCashChanged(View.OnCashChanged);
            Model.RegisterOnStarsChanged(View.OnStarsChanged);
            Model.RegisterOnFirstResourceAppearance(OnResourceFirstAppearance);
            View.RegisterOnResourceClick(Model.OnResourceClick);
        }

        private void UnregisterCallbacks()
        {
            // Removal works with fresh method-group delegates because delegate equality compares
            // target and method, so each line cancels its counterpart in RegisterCallbacks.
            if (Model != null && View != null)
            {
                Model.UnregisterOnExperienceChanged(View.OnExperienceChanged);
                Model.UnregisterOnEnergyChanged(View.OnEnergyChanged);
                Model.UnregisterOnCashChanged(View.OnCashChanged);
                Model.UnregisterOnStarsChanged(View.OnStarsChanged);
                Model.UnregisterOnFirstResourceAppearance(OnResourceFirstAppearance);
                View.UnregisterOnResourceClick(Model.OnResourceClick);
            }
        }

        private void OnResourceFirstAppearance(ResourceType type)
        {
            View.ShowResourceForTheFirstTime(type);
        }

        public void Close()
        {
            (View as GUIBaseView).CloseGui();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag stops cheats from being disabled and callbacks removed a second time when
            // Dispose runs again; the base Dispose still runs on every call.
            if (!mDisposing)
            {
                if (Model != null)
                {
                    Model.DisableCheats();
                }

                UnregisterCallbacks();

                mDisposing = true;
            }
            base.Dispose(disposing);
        }
    }
}
