/*
 * Builds the on-screen cheat menu from three prefab templates under mWidgetArea. Each Add method
 * clones a template, sets its caption and delegate, places it with PositionWidget and returns the
 * GameObject as the handle the presenter later passes to RemoveWidget. A missing template yields
 * null. Toggles and labels are also kept in maps so Update can refresh their text every frame.
 */
namespace BelsaZa
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;

	[GUIAttribute( typeof( CheatMenuPresenter ) )]
	public class CheatMenuView : GUIBaseView, ICheatMenuView
	{
		[SerializeField] private RectTransform mWidgetArea = default;
		[SerializeField] private GameObject mToggleTemplate = default;
		[SerializeField] private GameObject mActionTemplate = default;
		[SerializeField] private GameObject mLabelTemplate = default;

		private float mNextYPosition = 0;
		private float mNextXPosition = 0;
		private float mCurrentXPosition = 0;

		/// <summary>
		/// ( prefab, (name, getCurrentValueDelegate) )
		/// </summary>
		IDictionary<GameObject, KeyValuePair<string, Func<bool>>> mToggleWidgets
			= new Dictionary<GameObject, KeyValuePair<string, Func<bool>>>();

		/// <summary>
		/// ( prefab, getLabelValue )
		/// </summary>
		IDictionary<GameObject, Func<string>> mLabelWidgets
			= new Dictionary<GameObject, Func<string>>();

		private CheatMenuPresenter Presenter
		{
			get { return mPresenter as CheatMenuPresenter; }
		}

		public void OnCloseClicked()
		{
			Presenter.Close();
		}

		public object AddToggle( string caption, Func<bool> getCurrentValueDelegate, Action<bool> toggleDelegate )
		{
			if( mToggleTemplate == null )
			{
				return null;
			}

			var widget = GameObject.Instantiate( mToggleTemplate );
			widget.GetComponentInChildren<Text>().text = caption;
			// A click reads the current value and passes its negation. The caption gains its state
			// text on the next Update.
			widget.GetComponent<Button>().onClick.AddListener( () => { toggleDelegate( !getCurrentValueDelegate() ); } );

			mToggleWidgets.Add( widget, new KeyValuePair<string, Func<bool>>( caption, getCurrentValueDelegate ) );

			PositionWidget( widget );
			return widget;
		}

		public object AddAction( string caption, Action actionDelegate )
		{
			if( mActionTemplate == null )
			{
				return null;
			}

			var widget = GameObject.Instantiate( mActionTemplate );
			widget.GetComponentInChildren<Text>().text = caption;
			widget.GetComponent<Button>().onClick.AddListener( () => { actionDelegate(); } );

			PositionWidget( widget );
			return widget;
		}

		public object AddLabel( Func<string> getLabelValue )
		{
			if( mLabelTemplate == null )
			{
				return null;
			}

			var widget = GameObject.Instantiate( mLabelTemplate );
			widget.GetComponent<Text>().text = getLabelValue();

			mLabelWidgets.Add( widget, getLabelValue );

			PositionWidget( widget );
			return widget;
		}

		public void RemoveWidget(object widget)
		{
			// Valid?
			var valid = widget as GameObject;
			if ( valid == null )
			{
				// Early out.
				return;
			}

			// Sure it's a child of ours?
			if ( valid.transform.parent != mWidgetArea )
			{
				Debug.LogError( valid.name + " is not a valid child!" );
				return;
			}

			// Remove it from map, if it's there.
			if ( mToggleWidgets.ContainsKey( valid ) )
			{
				mToggleWidgets.Remove( valid );
			}
			if ( mLabelWidgets.ContainsKey( valid ) )
			{
				mLabelWidgets.Remove( valid );
			}

			// And destroy it.
			GameObject.Destroy( valid );
		}

		public void Update()
		{
			foreach( var widget in mToggleWidgets )
			{
				var text = widget.Key.GetComponentInChildren<Text>();
				// Formats as caption plus state, for example "Speed (True)". Text is written and
				// marked dirty only when it changed, which avoids a rebuild every frame.
				var newText = string.Format( "{0} ({1})", widget.Value.Key, widget.Value.Value() );
				if( text.text != newText )
				{
					text.text = newText;
					text.SetVerticesDirty();
				}
			}

			foreach( var widget in mLabelWidgets )
			{
				var text = widget.Key.GetComponent<Text>();
				var newText = widget.Value();
				if( text.text != newText )
				{
					text.text = newText;
					text.SetVerticesDirty();
				}
			}
		}

		/// <summary>
		/// Fills columns from the top down: each widget goes at the cursor, and one that would
		/// overrun the area's height starts a new column at the widest right edge seen so far. With
		/// an area height of 100 and widgets 200×30, the first three land at y 0, -30 and -60. The
		/// fourth would reach 120, so it moves to x 200, y 0, and the next column edge becomes 400.
		/// </summary>
		private void PositionWidget( GameObject newObj )
		{
			RectTransform rt = newObj.transform as RectTransform;

			rt.transform.SetParent( mWidgetArea, false );
			rt.localPosition = new Vector3( mCurrentXPosition, -mNextYPosition );
			rt.localScale = Vector3.one;

			if ( mNextYPosition + rt.sizeDelta.y > mWidgetArea.sizeDelta.y )
			{
				mCurrentXPosition = mNextXPosition;
				mNextYPosition = 0;
				rt.localPosition = new Vector3( mCurrentXPosition, -mNextYPosition );
			}

			mNextXPosition = Math.Max( mNextXPosition, mCurrentXPosition + rt.sizeDelta.x );
			mNextYPosition += rt.sizeDelta.y;
		}
	}
}
