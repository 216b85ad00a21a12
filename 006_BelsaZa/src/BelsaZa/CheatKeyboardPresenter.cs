/*
 * Keeps the keyboard cheat view in step with the cheat menu model. When the model is set or the
 * view connects and both are present, Setup replays the model's current actions and toggles into
 * the view and then subscribes to its add and remove events. If either is missing, it unsubscribes
 * instead. Each handler forwards the entry's name, key and delegates to the view.
 */
namespace BelsaZa
{
	using UnityEngine;
	using System;

	public class CheatKeyboardPresenter : GUIPresenter, IDisposable, ICheatMenuPresenter
	{
		private ICheatKeyboardView View
		{
			get { return mView as ICheatKeyboardView; }
		}

		private ICheatMenuModel Model
		{
			get { return mModel as ICheatMenuModel; }
		}

		public override void OnModelSet()
		{
			base.OnModelSet();
			if( Model != null && View != null )
			{
				Setup();
			}
			else
			{
				ClearDelegates();
			}
		}

		public override void OnViewConnected()
		{
			base.OnViewConnected();
			if( Model != null && View != null )
			{
				Setup();
			}
			else
			{
				ClearDelegates();
			}
		}

		private void Setup()
		{
			// Replaying before subscribing means entries added earlier still reach the view.
			foreach( var action in Model.Actions ) OnActionAdded( action.Key, action.Value );
			foreach( var toggle in Model.Toggles ) OnToggleAdded( toggle.Key, toggle.Value );

			Model.ActionAddedEvent += OnActionAdded;
			Model.ToggleAddedEvent += OnToggleAdded;
			Model.RemoveItemEvent += OnItemRemoved;
		}

		private void ClearDelegates()
		{
			if( Model == null )
			{
				return;
			}
			Model.ActionAddedEvent -= OnActionAdded;
			Model.ToggleAddedEvent -= OnToggleAdded;
			Model.RemoveItemEvent -= OnItemRemoved;
		}
		
		private void OnActionAdded( string name, CheatActionEntry action )
		{
			View.AddAction( name, action.mKeyCode, action.mActionDelegate );
		}

		private void OnToggleAdded( string name, CheatToggleEntry toggle )
		{
			View.AddToggle( name, toggle.mKeyCode, toggle.mGetCurrentValueDelegate, toggle.mToggleDelegate );
		}

		private void OnItemRemoved( string name )
		{
			View.RemoveItem( name );
		}
	}
}
