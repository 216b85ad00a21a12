/*
 * Implements the resources-bar model with constant values and no user data behind it, so the bar
 * can be driven from the cheat menu alone. Only energy-change and first-appearance listeners are
 * stored; every other register or unregister call is accepted and ignored, so those listeners
 * never hear anything. InitializeData hands the bar a fixed set of starting values and maximums,
 * and EnableCheats adds keys that raise energy changes or first-appearance events through the
 * stored listeners.
 */
using System;
using Taldavex.Data;
using UnityEngine;

namespace BelsaZa
{
	public sealed class MockResourcesModel : IDisposable, IGUIModel, IResourcesModel
	{
        /// <summary>
        /// Starts as an empty delegate, so raising it with no subscribers does nothing; the
        /// FTUEAppear cheat raises it once for each resource type.
        /// </summary>
        public Action<ResourceType> OnResourceFirstAppearance = delegate(ResourceType _obj) { };
		/// <summary>
		/// Holds the listeners from RegisterOnEnergyChanged; the cheat actions invoke it directly
		/// with fixed old and new values.
		/// </summary>
		private Datum<int>.ChangedEventHandler mPulseEnergy = delegate {};

		public int PlayerLevel
		{
			get
			{
				return 3;
			}
		}

		public int NextLevelXpRequirement
		{
			get
			{
				return 200;
			}
		}
		
		public float InactivityFeedbackDelay
		{
			get { return 10f; }			
		}
		
		public float InactivityAnimationsInterval
		{
			get { return 1f; }			
		}

		public void Dispose()
		{
			Debug.Log("Disposed of model.");
			OnResourceFirstAppearance = null;
			mPulseEnergy = null;
		}

		public void FakeRemoveUserResource(ResourceType type, int cost)
		{
		}

		/// <summary>
		/// Experience, social coin, cash and star listeners are discarded here and in the matching
		/// methods below, so only energy changes ever reach the view.
		/// </summary>
		public void RegisterOnExperienceChanged(Datum<int>.ChangedEventHandler onChange)
		{
		}

        public void RegisterOnEnergyChanged(Datum<int>.ChangedEventHandler onChange)
		{
			mPulseEnergy += onChange;
		}

        public void RegisterOnSocialCoinsChanged(Datum<int>.ChangedEventHandler onChange)
		{
		}

        public void RegisterOnCashChanged(Datum<int>.ChangedEventHandler onChange)
		{
		}
        public void RegisterOnStarsChanged(Datum<int>.ChangedEventHandler onChange)
		{
		}

		public void RegisterOnFirstResourceAppearance(Action<ResourceType> onAppearance)
		{
			OnResourceFirstAppearance += onAppearance;
		}

		public void UnregisterOnExperienceChanged(Datum<int>.ChangedEventHandler onChange)
		{
		}

		public void UnregisterOnEnergyChanged(Datum<int>.ChangedEventHandler onChange)
		{
			mPulseEnergy -= onChange;
		}

        public void UnregisterOnSocialCoinsChanged(Datum<int>.ChangedEventHandler onChange)
		{
		}

        public void UnregisterOnCashChanged(Datum<int>.ChangedEventHandler onChange)
		{
		}

        public void UnregisterOnStarsChanged(Datum<int>.ChangedEventHandler onChange)
        {
        }

		public void UnregisterOnFirstResourceAppearance(Action<ResourceType> onAppearance)
		{
			OnResourceFirstAppearance -= onAppearance;
		}

        /// <summary>
        /// Energy starts at 18 of 110 and experience at 17 of 100; star, cash and social coin
        /// values get no maximum entry.
        /// </summary>
        public ResourcesPresenter.InitialValues InitializeData()
		{
            ResourcesPresenter.InitialValues values = new ResourcesPresenter.InitialValues();
			values.ResourceStartingMaximums.Add(ResourceType.Experience, 100);
            values.ResourceStartingValues.Add(ResourceType.Star, 1);
			values.ResourceStartingValues.Add(ResourceType.Cash, 1867);
			values.ResourceStartingValues.Add(ResourceType.Energy, 18);
            values.ResourceStartingValues.Add(ResourceType.Experience, 17);
            values.ResourceStartingValues.Add(ResourceType.SocialCoins, 120);
            values.ResourceStartingMaximums.Add(ResourceType.Energy, 110);
            values.Level = 2;

			return values;
		}

		public void OnResourceClick(ResourceType type)
		{
			Debug.Log("[Model.OnResourceClicked] Clicked on " + type.ToString() + " bar.");
		}

		/// <summary>
		/// A constant countdown of 89 seconds, whatever the energy value.
		/// </summary>
		public double GetSecondsLeftToEnergyGain()
		{
            return 89;
		}

		/// <summary>
		/// Key P reports energy going from 40 to 50, key L from 50 to 15, and key A announces all
		/// five resource types in turn.
		/// </summary>
		public void EnableCheats()
		{
			// Register button cheats
			CheatMenu.AddAction("EnergyPulse", "EnergyPulse", KeyCode.P, () => {mPulseEnergy(40, 50);});
			CheatMenu.AddAction("FTUEAppear", "FTUEAppear", KeyCode.A, () => { OnResourceFirstAppearance(ResourceType.Energy);
																			  OnResourceFirstAppearance(ResourceType.Experience);
																			  OnResourceFirstAppearance(ResourceType.Cash);
																			  OnResourceFirstAppearance(ResourceType.Star);
																			  OnResourceFirstAppearance(ResourceType.SocialCoins);
                                                                             });
			CheatMenu.AddAction("LowEnergy", "LowEnergy", KeyCode.L, delegate {
                mPulseEnergy(50, 15);
            });
		}

		public void DisableCheats()
		{
			CheatMenu.RemoveItem("LowEnergy");
			CheatMenu.RemoveItem("FTUEAppear");
			CheatMenu.RemoveItem("EnergyPulse");
		}
	}
}
