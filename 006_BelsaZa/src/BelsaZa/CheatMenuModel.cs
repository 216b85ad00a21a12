/*
 * Central store of cheat menu entries, keyed by name, that the presenters read and listen to.
 * Toggles, Actions and Labels return the live dictionaries themselves, and the custom event
 * accessors route subscriptions to private delegate fields. Close raises CloseRequestEvent, to
 * which the on-screen menu presenter attaches its own Close.
 */
namespace BelsaZa
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	public sealed class CheatMenuModel : IDisposable, IGUIModel, ICheatMenuModel
	{
		public CheatMenuModel()
		{}

		public event Action<string, CheatToggleEntry> ToggleAddedEvent
		{
			add		{ mToggleAddedEvent += value; }
			remove	{ mToggleAddedEvent -= value; }
		}

		public event Action<string, CheatActionEntry> ActionAddedEvent
		{
			add		{ mActionAddedEvent += value; }
			remove	{ mActionAddedEvent -= value; }
		}

		public event Action<string, CheatLabelEntry> LabelAddedEvent
		{
			add     { mLabelAddedEvent += value; }
			remove  { mLabelAddedEvent -= value; }
		}

		public event Action<string> RemoveItemEvent
		{
			add		{ mRemoveItemEvent += value; }
			remove	{ mRemoveItemEvent -= value; }
		}

		public event Action CloseRequestEvent
		{
			add		{ mCloseRequestEvent += value; }
			remove	{ mCloseRequestEvent -= value; }
		}

		/// <summary>
		/// Presenters copy these in Setup to build widgets for entries that existed before they
		/// subscribed.
		/// </summary>
		public IDictionary<string, CheatToggleEntry> Toggles
		{
			get { return mToggles; }
		}

		public IDictionary<string, CheatActionEntry> Actions
		{
			get { return mActions; }
		}

		public IDictionary<string, CheatLabelEntry> Labels
		{
			get { return mLabels; }
		}

		/// <summary>
		/// Each field starts with a no-op handler that the remove accessors cannot take away, so
		/// raising it, as Close does, needs no null check.
		/// </summary>
		private Action<string, CheatToggleEntry> mToggleAddedEvent = ( p1, p2 ) => { };
		private Action<string, CheatActionEntry> mActionAddedEvent = ( p1, p2 ) => { };
		private Action<string, CheatLabelEntry> mLabelAddedEvent    =(p1, p2) => { };
        private Action<string> mRemoveItemEvent = (p1) => {};
		private Action mCloseRequestEvent = () => { };

        private readonly IDictionary<string, CheatToggleEntry> mToggles = new Dictionary<string, CheatToggleEntry>();
		private readonly IDictionary<string, CheatActionEntry> mActions = new Dictionary<string, CheatActionEntry>();
		private readonly IDictionary<string, CheatLabelEntry> mLabels = new Dictionary<string, CheatLabelEntry>();
		private readonly IDictionary<string, bool> mLocalToggles = new Dictionary<string, bool>();

		public void Dispose()
		{}

		public void AddToggle(
			string name, 
			string caption, 
			KeyCode key )
		{
		}

		public void AddToggle(
			string toggleName, 
			string caption, 
			KeyCode key, 
			Func<bool> getCurrentValueDelegate,
			Action<bool> toggleDelegate )
		{
		}

		public void AddAction(
			string actionName,
			string caption,
			KeyCode key,
			Action actionDelegate )
		{
		}

		public void AddLabel( string labelName, Func<string> getLabelValue )
		{
		}

        public void RemoveItem(string itemName)
        {
        }


		public bool ToggleVal(
			string toggleName )
		{
			return false;
		}

		/// <summary>
		/// The on-screen presenter subscribes its Close here, so while it is attached this closes
		/// the menu and restores gameplay input.
		/// </summary>
		public void Close()
		{
			mCloseRequestEvent();
		}
	}
}
