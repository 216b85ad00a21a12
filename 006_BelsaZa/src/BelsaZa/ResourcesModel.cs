/*
 * Supplies the resource bar with the current user's cash, energy, experience and stars, and relays
 * their change events to listeners registered through the Register methods. Construction
 * subscribes to the user's data and to changes of the current user, so a switch of user
 * re-subscribes to the new one. InitializeData builds the starting values, taking from the user
 * only the entries the constructor did not preset. It also subscribes to the FTUE learned flags
 * that raise first-appearance events. Dispose removes all of these subscriptions, and the cheat
 * methods add or remove debug menu actions that change the user's data directly.
 */
using System;
using System.Collections.Generic;
using Taldavex;
using Taldavex.Data;
using Taldavex.Utils;
using SaveData;
using UnityEngine;

namespace BelsaZa
{
	/// <summary>
	/// Model for ResourcesView
	/// </summary>
	public sealed class ResourcesModel: IDisposable, IGUIModel, IResourcesModel
    {
		/// <summary>
		/// Set by InitializeData and null before that, which Dispose checks before unsubscribing.
		/// </summary>
		private SaveData.FTUEData mFTUEData;

		private UserData mCurrentUser;
        /// <summary>
        /// Points at total stars outside a case and at the case's StarsLeft inside one; the choice
        /// is made once in each SetupCurrentUser call.
        /// </summary>
        private Datum<int> mStarsLeftDatum;

		/// <summary>
		/// Starts as an empty delegate, so adding a null click action leaves OnResourceClick
		/// harmless.
		/// </summary>
		private Action<ResourceType> mOnResourceClicked = delegate(ResourceType _obj) {};

		/// <summary>
		/// Null unless a hidden list was given or base data was requested; InitializeData creates
		/// it if it is still null.
		/// </summary>
		private ResourcesPresenter.InitialValues mBaseData;

		/// <summary>
		/// Relay lists start empty so Invoke works with no listeners, and they survive a user
		/// reload because only DisposeCurrentUser runs then.
		/// </summary>
		private Datum<int>.ChangedEventHandler mSetExperience = delegate {};
		private Datum<int>.ChangedEventHandler mSetEnergy = delegate {};
		private Datum<int>.ChangedEventHandler mSetCash = delegate {};
		private Datum<int>.ChangedEventHandler mSetStars = delegate {};

		/// <summary>
		/// Routes through the private delegate so outside code can add or remove handlers but
		/// cannot raise them.
		/// </summary>
		public event Action<ResourceType> OnResourceFirstAppearance
		{
			add { mOnResourceFirstAppearance += value; }
			remove { mOnResourceFirstAppearance -= value; }
		}

		private Action<ResourceType> mOnResourceFirstAppearance = delegate(ResourceType _obj) {};
        private bool mIsInteractable = true;

		/// <summary>
		/// Constructor for the initial display of the resource bar.
		/// </summary>
		/// <param name="hiddenResources">List of the resources we want to hide</param> 
		public ResourcesModel(List<ResourceType> hiddenResources = null, bool isInteractable = true) :
						this(null, hiddenResources, new List<ResourceType>(), isInteractable)
		{}

		/// <summary>
		/// Constructor for the initial display of the resource bar.
		/// </summary>
		/// <param name="onResourceClicked">action to call when we click on a resource bar</param>
		/// <param name="hiddenResources">List of the resources we want to hide</param> 
		public ResourcesModel(Action<ResourceType> onResourceClicked, List<ResourceType> hiddenResources, List<ResourceType> hiddenPhantoms = null,  bool isInteractable = true) :
						this(0, 0, 0, 0, 0, onResourceClicked, hiddenResources, isInteractable, false, hiddenPhantoms)
		{}

		/// <summary>
		/// Constructor for static gui's view (ex ChestRewardView)
		/// </summary>
		/// <param name="baseXPAmount">XP Amount before the popup appeared</param>
		/// <param name="baseStarAmount">Star Amount before the popup appeared</param>
		/// <param name="baseCashAmount">Cash Amount before the popup appeared</param>
		/// <param name="level">Level for the resource model</param>
		/// <param name="oldMaxXp">XP Maximum amount, cannot be calculated with the old level so needs to be provided</param>
		public ResourcesModel(int baseXPAmount, int baseStarAmount, int baseCashAmount, int level, int oldMaxXp, List<ResourceType> hiddenResources, bool isInteractable = true) :
						this(baseXPAmount, baseStarAmount, baseCashAmount, level, oldMaxXp, null, hiddenResources, isInteractable, true, new List<ResourceType>())
		{}

		/// <summary>
		/// The three public constructors funnel here. Example: the static-view constructor passes
		/// setupBaseData true with cash 500, so mBaseData is created and preset. The first
		/// constructor passes a null click action, and it creates mBaseData only when
		/// hiddenResources is non-null.
		/// </summary>
		private ResourcesModel(int baseXPAmount, int baseStarAmount, int baseCashAmount, int level, int oldMaxXp, Action<ResourceType> onResourceClicked, List<ResourceType> hiddenResources, bool isInteractable, bool setupBaseData, List<ResourceType> hiddenPhantoms)
		{
			mOnResourceClicked += onResourceClicked;

			if(hiddenResources != null || setupBaseData)
			{
				mBaseData = new ResourcesPresenter.InitialValues();
                mBaseData.InvisibleResourceBars = hiddenResources;

				// A null list keeps whatever InvisiblePhantoms the new InitialValues already
				// holds.
				if(hiddenPhantoms != null)
				{
					mBaseData.InvisiblePhantoms = hiddenPhantoms;
				}
			}

			// The dictionaries were just created, so these Add calls cannot meet a duplicate key.
			// Values set here win later, because InitializeData never overwrites an existing key.
			if(setupBaseData)
			{
                mBaseData.ResourceStartingValues.Add(
					ResourceType.Experience, baseXPAmount);

				mBaseData.ResourceStartingValues.Add(
					ResourceType.Star, baseStarAmount);

				mBaseData.ResourceStartingValues.Add(
					ResourceType.Cash, baseCashAmount);

				mBaseData.ResourceStartingMaximums.Add(
					ResourceType.Experience, oldMaxXp);

				mBaseData.Level = level;
			}

            mIsInteractable = isInteractable;

			// Subscribed before the first setup so a later user switch is caught; Dispose removes
			// it.
			TaldavexSingleton.Context.CurrentUser.OnChanged += ReloadCurrentUser;

			SetupCurrentUser(TaldavexSingleton.Context.CurrentUser.Get());
		}

		/// <summary>
		/// Reads the live user level, not the Level stored in mBaseData.
		/// </summary>
		public int PlayerLevel
		{
			get
			{
				return TaldavexSingleton.Context
					.CurrentUser.Get().Level.Get();
			}
		}

		/// <summary>
		/// The maximum XP for the user's present level, which is also the experience maximum
		/// InitializeData uses when none was preset.
		/// </summary>
		public int NextLevelXpRequirement
		{
			get
			{
				return XpLevelManager.GetMaxXpForLevel(
					TaldavexSingleton.Context
					.CurrentUser.Get().Level.Value);
			}
		}
		
		public float InactivityFeedbackDelay
		{
			get { return SwrveConfig.Get<InvestigationConfig>().TimeBeforeInactivity; }			
		}
		
		public float InactivityAnimationsInterval
		{
			get { return SwrveConfig.Get<InvestigationConfig>().InactivityFlashInterval; }			
		}

		private void SetupCurrentUser(UserData currentUser)
		{
			mCurrentUser = currentUser;

			// Each handler here is removed again in DisposeCurrentUser, which must run before
			// subscribing to another user.
			mCurrentUser.Experience.OnChanged += OnExperienceChanged;
            mCurrentUser.Energy.OnChanged += OnEnergyChanged;
            mCurrentUser.Cash.OnChanged += OnCashChanged;

            string currentCase = NavigationController.CurrentCase;
            // An empty or null current case means stars come from the user's total.
            if (string.IsNullOrEmpty(currentCase))
            {
				mStarsLeftDatum = mCurrentUser.TotalStars;
            }
            else
            {
                mStarsLeftDatum = mCurrentUser.GetCaseData(NavigationController.CurrentCase).StarsLeft;
            }
            mStarsLeftDatum.OnChanged += OnStarsChanged;
		}

		/// <summary>
		/// Each block is skipped when its field is already null, so a second call does nothing.
		/// </summary>
		private void DisposeCurrentUser()
		{
			if (mCurrentUser != null)
			{
				mCurrentUser.Experience.OnChanged -= OnExperienceChanged;
                mCurrentUser.Energy.OnChanged -= OnEnergyChanged;
                mCurrentUser.Cash.OnChanged -= OnCashChanged;
				mCurrentUser = null;
			}

            if (mStarsLeftDatum != null)
            {
                mStarsLeftDatum.OnChanged -= OnStarsChanged;
                mStarsLeftDatum = null;
            }
		}

		public void Dispose()
		{
			if(mFTUEData != null)
			{
				mFTUEData.ResourceEnergyLearned.OnChanged -= OnResourceEnergyLearned;
                mFTUEData.ResourceStarsLearned.OnChanged -= OnResourceStarsLearned;
				mFTUEData = null;
			}

			// The context and its CurrentUser are checked for null before unsubscribing from the
			// user switch.
			if(TaldavexSingleton.Context != null && TaldavexSingleton.Context.CurrentUser != null)
			{
				TaldavexSingleton.Context.CurrentUser.OnChanged -= ReloadCurrentUser;
			}

			DisposeCurrentUser();
			// Drops the click action and every relay list, so the view's listeners are no longer
			// referenced.
			mOnResourceClicked = null;

			mSetExperience = null;
			mSetEnergy = null;
			mSetCash = null;
			mSetStars = null;

			mOnResourceFirstAppearance = null;
		}

        /// <summary>
        /// Fills only the missing entries. Example: built with base cash 500 while the user has
        /// 800, the bar starts at 500; energy had no preset, so it takes the user's energy.
        /// </summary>
        public ResourcesPresenter.InitialValues InitializeData()
		{
			if(mBaseData == null)
			{
                mBaseData = new ResourcesPresenter.InitialValues();
			}

			AddDefaultInitialResourceIfNeeded(ResourceType.Cash,
													mCurrentUser.Cash.Get());

			AddDefaultInitialResourceIfNeeded(ResourceType.Energy,
												mCurrentUser.Energy.Get());

			AddDefaultInitialResourceIfNeeded(ResourceType.Experience,
													mCurrentUser.Experience.Get());

            // The star value follows the same case rule as SetupCurrentUser, so the starting
            // number matches the datum being watched.
            string currentCase = NavigationController.CurrentCase;
            if (string.IsNullOrEmpty(currentCase))
            {
               AddDefaultInitialResourceIfNeeded(ResourceType.Star, 
													mCurrentUser.TotalStars.Get());
            }
            else
            {
                AddDefaultInitialResourceIfNeeded(ResourceType.Star,
														mCurrentUser.GetCaseData(currentCase).StarsLeft.Get());
            }

			AddDefaultInitialMaximumIfNeeded(ResourceType.Energy, 
											mCurrentUser.Energy.RegenCap.Value);

			AddDefaultInitialMaximumIfNeeded(ResourceType.Experience,
                                            NextLevelXpRequirement);

			// Zero counts as unset, so a level from the constructor is kept and otherwise the
			// user's level is used.
			if(mBaseData.Level == 0)
			{
				mBaseData.Level = mCurrentUser.Level.Get();
			}

			// Subscribing here rather than in the constructor means first-appearance events start
			// only after the bar has asked for its data.
			RegisterFTUEApparition();

            mBaseData.IsInteractable = mIsInteractable;
			return mBaseData;
		}

		private void RegisterFTUEApparition()
        {
            mFTUEData = FTUEUtils.FTUEData;
            mFTUEData.ResourceEnergyLearned.OnChanged += OnResourceEnergyLearned;
            mFTUEData.ResourceStarsLearned.OnChanged += OnResourceStarsLearned;
        }

		/// <summary>
		/// Fires whatever the old and new flag values are.
		/// </summary>
		private void OnResourceEnergyLearned(bool oldValue, bool newValue)
		{
			mOnResourceFirstAppearance(ResourceType.Energy);
		}

		private void OnResourceStarsLearned(bool oldValue, bool newValue)
		{
			mOnResourceFirstAppearance(ResourceType.Star);
		}

		private void AddDefaultInitialResourceIfNeeded(ResourceType key, int value)
		{
			AddResourceValueIfPossible(mBaseData.ResourceStartingValues, key, value);
		}

		private void AddDefaultInitialMaximumIfNeeded(ResourceType key, int value)
		{
			AddResourceValueIfPossible(mBaseData.ResourceStartingMaximums, key, value);
		}

		/// <summary>
		/// Adds only when the key is absent, so the first value written for a resource is kept.
		/// </summary>
		private void AddResourceValueIfPossible(Dictionary<ResourceType, int> dictio, ResourceType key, int value)
		{
			if(dictio.ContainsKey(key) == false)
			{
				dictio.Add(key, value);
			}
		}

		public void RegisterOnExperienceChanged(Datum<int>.ChangedEventHandler onChange)
		{
			mSetExperience += onChange;
		}

		/// <summary>
		/// Forwards the user datum's change to every registered experience listener; the energy,
		/// cash and star relays below work the same way.
		/// </summary>
		private void OnExperienceChanged(int oldValue, int newValue)
		{
			mSetExperience.Invoke(oldValue, newValue);
		}

        public void RegisterOnEnergyChanged(Datum<int>.ChangedEventHandler onChange)
		{
			mSetEnergy += onChange;
		}

        private void OnEnergyChanged(int oldValue, int newValue)
		{
			mSetEnergy.Invoke(oldValue, newValue);
		}

        public void RegisterOnCashChanged(Datum<int>.ChangedEventHandler onChange)
		{
			mSetCash += onChange;
		}

        private void OnCashChanged(int oldValue, int newValue)
		{
			mSetCash.Invoke(oldValue, newValue);
		}

        public void RegisterOnStarsChanged(Datum<int>.ChangedEventHandler onChange)
        {
            mSetStars += onChange;
        }

        private void OnStarsChanged(int oldValue, int newValue)
        {
            mSetStars.Invoke(oldValue, newValue);
        }

		/// <summary>
		/// Goes through the event accessor, which adds to the private delegate.
		/// </summary>
		public void RegisterOnFirstResourceAppearance(Action<ResourceType> onAppearance)
		{
			OnResourceFirstAppearance += onAppearance;
		}

		public void UnregisterOnExperienceChanged(Datum<int>.ChangedEventHandler onChange)
		{
			mSetExperience -= onChange;
		}

		public void UnregisterOnEnergyChanged(Datum<int>.ChangedEventHandler onChange)
		{
			mSetEnergy -= onChange;
		}

		public void UnregisterOnCashChanged(Datum<int>.ChangedEventHandler onChange)
		{
			mSetCash -= onChange;
		}

        public void UnregisterOnStarsChanged(Datum<int>.ChangedEventHandler onChange)
        {
            mSetStars -= onChange;
        }

		public void UnregisterOnFirstResourceAppearance(Action<ResourceType> onAppearance)
		{
			OnResourceFirstAppearance -= onAppearance;
		}

		public void OnResourceClick(ResourceType type)
		{
			// Calls the action given at construction, or only the empty default when none was
			// given.
			mOnResourceClicked(type);
		}

        /// <summary>
        /// Seconds left equal the regen delay minus the time since the last energy update. Example:
        /// a 60 s delay with 45 s elapsed gives 15 s; the result goes negative once the elapsed
        /// time exceeds the delay.
        /// </summary>
        public double GetSecondsLeftToEnergyGain()
        {
            long lastUpdateTicks = TaldavexSingleton.Context.CurrentUser.Value.Energy.LastUpdate.Value;
            TimeSpan delay = new TimeSpan(TaldavexSingleton.Context.CurrentUser.Value.Energy.RegenDelay.Value);
            TimeSpan nextEnergyTime = new TimeSpan(delay.Ticks - (TaldavexSingleton.Ticks - lastUpdateTicks));
            return nextEnergyTime.TotalSeconds;
        }

		/// <summary>
		/// Sets the cash used by the view.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		public void SetCash(int oldValue, int newValue)
		{
			// Calls the relay directly without changing user data, so listeners see a value the
			// stored cash does not have.
			OnCashChanged(oldValue, newValue);
		}

		/// <summary>
		/// Sets the energy used by the view.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		public void SetEnergy(int oldValue, int newValue)
		{
			OnEnergyChanged(oldValue, newValue);
		}

		/// <summary>
		/// Sets the experience used by the view.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		public void SetExperience(int oldValue, int newValue)
		{
			OnExperienceChanged(oldValue, newValue);
		}

        public void SetStars(int oldValue, int newValue)
        {
            // Like the setters above, this raises only the star listeners.
            OnStarsChanged(oldValue, newValue);
        }

		/// <summary>
		/// The subtract actions use Math.Min so values stop at zero. Example: energy 3 with a loop
		/// amount of 10 subtracts 3 and leaves 0. Level up adds the maximum XP of the current
		/// level, and the star actions change CheatBonusStars of the current case.
		/// </summary>
		public void EnableCheats()
		{
			// Register button cheats
			CheatMenu.AddAction("resEnergySub", "Rem. energy", KeyCode.E,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().Energy.Value -= Math.Min(SwrveConfig.Get<EconomyConfig>().EnergyGeneratorAmountByLoop, TaldavexSingleton.Context.CurrentUser.Value.Energy.Value);
				}
			);

			CheatMenu.AddAction("resEnergyAdd", "Add energy", KeyCode.F,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().Energy.Value += SwrveConfig.Get<EconomyConfig>().EnergyGeneratorAmountByLoop;
				}
			);

            CheatMenu.AddAction("resEnergyFill", "Fill Energy", KeyCode.None,
                delegate
                {
                    TaldavexSingleton.Context.CurrentUser.Get().Energy.Value += SwrveConfig.Get<EconomyConfig>().GeneratedEnergyCap;
                }
            );

			CheatMenu.AddAction("resEnergyDeplete", "Deplete energy", KeyCode.Z, 
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().Energy.Value = 0;
				}
			);

			CheatMenu.AddAction("resCashSub", "Rem. Ruby", KeyCode.C,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().Cash.Value -= Math.Min(1000, TaldavexSingleton.Context.CurrentUser.Value.Cash.Value);
				}
			);

			CheatMenu.AddAction("resCashAdd", "Add Ruby", KeyCode.D,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().Cash.Value += 1000;
				}
			);

			CheatMenu.AddAction("resXPSub", "Rem. experience", KeyCode.X,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().Experience.Value -= Math.Min(5, TaldavexSingleton.Context.CurrentUser.Value.Experience.Value);
				}
			);

			CheatMenu.AddAction("resXPAdd", "Add experience", KeyCode.Y,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().Experience.Value += 5;
				}
			);

			CheatMenu.AddAction("resLevelUp", "Level up", KeyCode.L,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().Experience.Value += XpLevelManager.GetMaxXpForLevel(TaldavexSingleton.Context.CurrentUser.Get().Level.Get());
				}
			);

			CheatMenu.AddAction("resEnergyGenAdd", "Energy gen time +", KeyCode.G,
				delegate
				{
					// Moving LastUpdate back by 10 s adds 10 s to the elapsed time, so
					// GetSecondsLeftToEnergyGain reports 10 s less.
					TaldavexSingleton.Context.CurrentUser.Get().Energy.LastUpdate.Value -= TimeSpan.FromSeconds(10).Ticks;
				}
			);

			CheatMenu.AddAction("resEnergyGenRem", "Energy gen time -", KeyCode.H,
				delegate
				{
					// Moving LastUpdate forward by 10 s makes the wait 10 s longer.
					TaldavexSingleton.Context.CurrentUser.Get().Energy.LastUpdate.Value += TimeSpan.FromSeconds(10).Ticks;
				}
			);

			CheatMenu.AddAction("resStarAdd", "Add star", KeyCode.R,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).CheatBonusStars.Value += 1;
				}
			);

			CheatMenu.AddAction("resStarRem", "Rem star", KeyCode.Q,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).CheatBonusStars.Value -= 1;
				}
			);

			CheatMenu.AddAction("resStarSpent", "Reset Star Spent ", KeyCode.W,
				delegate
				{
					TaldavexSingleton.Context.CurrentUser.Value.SpentStars.Set(0);
				}
			);
		}

		/// <summary>
		/// Removes the menu actions by the same names that EnableCheats registers.
		/// </summary>
		public void DisableCheats()
		{
			CheatMenu.RemoveItem("resEnergySub");
			CheatMenu.RemoveItem("resEnergyAdd");
			CheatMenu.RemoveItem("resEnergyDeplete");
			CheatMenu.RemoveItem("resEnergyFill");
			CheatMenu.RemoveItem("resCashSub");
			CheatMenu.RemoveItem("resCashAdd");
			CheatMenu.RemoveItem("resSCSub");
			CheatMenu.RemoveItem("resSCAdd");
			CheatMenu.RemoveItem("resXPSub");
			CheatMenu.RemoveItem("resXPAdd");
			CheatMenu.RemoveItem("resLevelUp");
			CheatMenu.RemoveItem("resEnergyGenAdd");
			CheatMenu.RemoveItem("resEnergyGenRem");
			CheatMenu.RemoveItem("resStarAdd");
			CheatMenu.RemoveItem("resStarRem");
			CheatMenu.RemoveItem("resStarSpent");
		}

		/// <summary>
		/// Only listeners are told of the drop; stored values stay unchanged. Example: cash 1000
		/// and cost 200 send (1000, 800). Stars read the current case's StarsLeft, and any other
		/// type sends nothing.
		/// </summary>
		public void FakeRemoveUserResource(ResourceType type, int cost)
		{
			int oldValue = 0;
			switch(type)
			{
				case ResourceType.Star:
                    oldValue = TaldavexSingleton.Context.CurrentUser.Get().GetCaseData(NavigationController.CurrentCase).StarsLeft.Get();
                    SetStars(oldValue, oldValue - cost);
				break;

				case ResourceType.Energy:
					oldValue = TaldavexSingleton.Context.CurrentUser.Value.Energy.Get();
					SetEnergy(oldValue, oldValue - cost);
				break;
				
				case ResourceType.Cash:
					oldValue = TaldavexSingleton.Context.CurrentUser.Value.Cash.Get();
					SetCash(oldValue, oldValue - cost);
				break;
			}
		}

		/// <summary>
		/// Old subscriptions are removed before the new user's are added, so events from the
		/// previous user stop. The relay lists are kept, so the view's listeners carry over.
		/// </summary>
		public void ReloadCurrentUser(UserData oldUser, UserData newUser)
		{
			DisposeCurrentUser();

			SetupCurrentUser(newUser);
		}
	}
}
