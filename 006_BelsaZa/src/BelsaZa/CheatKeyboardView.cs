/*
 * Runs cheat hotkeys: each frame it polls every registered key and calls the bound action on the
 * frame that key goes down. A toggle is stored as an action that flips its current value.
 */
using System;

namespace BelsaZa
{
	using UnityEngine;
	using System.Collections.Generic;

	[GUIAttribute( typeof( CheatKeyboardPresenter ) )]
	public class CheatKeyboardView : GUIBaseView, ICheatKeyboardView
	{
		/// <summary>
		/// Local info about cheat actions (name, <KeyCode,Action>)
		/// </summary>
		readonly IDictionary<string, KeyValuePair<KeyCode, Action>> mActions
			= new Dictionary<string, KeyValuePair<KeyCode, Action>>();

		private CheatMenuPresenter Presenter
		{
			get { return mPresenter as CheatMenuPresenter; }
		}

		public void Awake()
		{
        }

	    public void AddToggle(string name, KeyCode keyCode, Func<bool> getCurrentValueDelegate, Action<bool> toggleDelegate )
	    {
		    // Reusing a name overwrites the earlier binding. The current value is read at the
		    // moment of the key press and its negation is passed on, so true becomes false.
		    mActions[ name ] = new KeyValuePair<KeyCode, Action>( keyCode, () => { toggleDelegate( !getCurrentValueDelegate() ); } );
	    }

	    public void AddAction(string name, KeyCode keyCode, Action actionDelegate )
	    {
		    mActions[ name ] = new KeyValuePair<KeyCode, Action>( keyCode, actionDelegate );
	    }

        public void RemoveItem(string name)
        {
		    mActions.Remove( name );
        }

        public void Update()
		{
		    foreach ( var action in mActions.Values )
		    {
			    if (Input.GetKeyDown( action.Key ))
			    {
				    action.Value();
			    }
		    }
	    }
    }
}
