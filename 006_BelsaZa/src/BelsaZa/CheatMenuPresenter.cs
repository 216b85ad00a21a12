/*
 * Drives the on-screen cheat menu. Setup runs once the model and view are both present: it locks
 * gameplay input, builds a widget for every existing action, toggle and label, and then subscribes
 * to the model so later additions, removals and close requests reach the view. Widgets returned by
 * the view are stored by entry name in mObjMap, so a removal by name can find them. Close undoes
 * the input lock and the subscriptions.
 */
namespace BelsaZa
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	public class CheatMenuPresenter : GUIPresenter, IDisposable, ICheatMenuPresenter
	{
		private ICheatMenuView View
		{
			get { return mView as ICheatMenuView; }
		}

		private ICheatMenuModel Model
		{
			get { return mModel as ICheatMenuModel; }
		}

		/// <summary>
		/// Maps each entry name to the widget object the view returned. It may hold null when a
		/// template was missing, and RemoveWidget ignores null.
		/// </summary>
		private readonly IDictionary<string, object> mObjMap = new Dictionary<string, object>();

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

		public void Close()
		{
			(View as GUIBaseView).CloseGui();
			// Input is restored and handlers are dropped, so a closed menu gets no more model
			// events.
			LockInputManager.EnableGameplayInput();

			ClearDelegates();
		}

		private void Setup()
		{
			if( Model == null )
			{
				return;
			}

			LockInputManager.DisableGameplayInput();

			// Sorted copies put each group in name order, and all actions come before the toggles,
			// which come before the labels, in the layout.
			foreach( var action in new SortedDictionary<string, CheatActionEntry>( Model.Actions ) )
			{
				OnActionAdded( action.Key, action.Value );
			}
			foreach( var toggle in new SortedDictionary<string, CheatToggleEntry>( Model.Toggles ) )
			{
				OnToggleAdded( toggle.Key, toggle.Value );
			}
			foreach( var label in new SortedDictionary<string, CheatLabelEntry>( Model.Labels ) )
			{
				OnLabelAdded( label.Key, label.Value );
			}

			Model.ActionAddedEvent += OnActionAdded;
			Model.ToggleAddedEvent += OnToggleAdded;
			Model.LabelAddedEvent += OnLabelAdded;
			Model.RemoveItemEvent += OnItemRemoved;
			Model.CloseRequestEvent += Close;
		}

		private void ClearDelegates()
		{
			if( Model == null )
			{
				return;
			}
			Model.ActionAddedEvent -= OnActionAdded;
			Model.ToggleAddedEvent -= OnToggleAdded;
			Model.LabelAddedEvent -= OnLabelAdded;
			Model.RemoveItemEvent -= OnItemRemoved;
			Model.CloseRequestEvent -= Close;
		}
		
		private void OnActionAdded( string name, CheatActionEntry action )
		{
			mObjMap[name] = View.AddAction( action.mCaption, action.mActionDelegate );
		}

		private void OnToggleAdded( string name, CheatToggleEntry toggle )
		{
			mObjMap[name] = View.AddToggle( toggle.mCaption, toggle.mGetCurrentValueDelegate, toggle.mToggleDelegate );
		}

		private void OnLabelAdded( string name, CheatLabelEntry label )
		{
			mObjMap[name] = View.AddLabel( label.mGetLabelValue );
		}

		private void OnItemRemoved( string name )
		{
			if ( string.IsNullOrEmpty( name ) )
			{
				// Early out.
				return;
			}

			// Do we have the UI element?
			if ( !mObjMap.ContainsKey( name ) )
			{
				// Early out.
				return;
			}

			// Destroy it and remove from the map.
			View.RemoveWidget( mObjMap[ name ] );
			mObjMap.Remove( name );
		}
	}
}
