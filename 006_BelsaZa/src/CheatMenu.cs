/*
 * Persistent singleton that owns the cheat menu model and offers static calls through which any
 * code can register cheats. Each static call reaches the model only when an instance and a model
 * exist, so calls made before then are dropped and ToggleVal answers false. Awake creates the
 * model plus a child keyboard view and its presenter, so hotkeys work without the menu open.
 * ShowUI opens the on-screen menu through GUIManager using the same model.
 */
using System;

using UnityEngine;

using BelsaZa;
using CoreEngine;
using Taldavex;
using Taldavex.Promise;

public class CheatMenu : PersistentRAIISingleton<CheatMenu>
{
	private CheatMenuModel Model { get; set; }
	private CheatMenuPresenter UIPresenter { get; set; }
	private CheatMenuView UIView { get; set; }

    private CheatKeyboardPresenter KBPresenter { get; set; }
    private CheatKeyboardView KBView { get; set; }

    private bool mIsFullscreen = false;
    /// <summary>
    /// Integer screen fractions are taken when the instance is built: at 1920×1080 this gives x 0,
    /// y 1012, 240 wide and 67 high.
    /// </summary>
    private readonly Rect mHotZoneArea = new Rect(0,(Screen.height*15)/16,Screen.width/8,Screen.height/16);
    private bool mCheatPopupIsOpen = false;

    /// <summary>
    /// Overloads without a name use the caption as the name, which is also the key for later
    /// RemoveItem and ToggleVal calls.
    /// </summary>
    public static void AddToggle( string caption, KeyCode key )
	{
		AddToggle( caption, caption, key );
	}

	public static void AddToggle( string name, string caption, KeyCode key = KeyCode.None )
	{
		if( HasInstance && Instance.Model != null )
		{
			Instance.Model.AddToggle( name, caption, key );
		}
	}

	public static void AddToggle( string caption, KeyCode key, Func<bool> getCurrentValueDelegate, Action<bool> toggleDelegate )
	{
		AddToggle( caption, caption, key, getCurrentValueDelegate, toggleDelegate );
	}
	
	public static void AddToggle( string name, string caption, KeyCode key, Func<bool> getCurrentValueDelegate, Action<bool> toggleDelegate )
	{
		if( HasInstance && Instance.Model != null )
		{
			Instance.Model.AddToggle( name, caption, key, getCurrentValueDelegate, toggleDelegate );
		}
	}

	public static void AddAction( string caption, KeyCode key, Action actionDelegate )
	{
		AddAction( caption, caption, key, actionDelegate );
	}
	
	public static void AddAction( string name, string caption, KeyCode key, Action actionDelegate )
	{
		if( HasInstance && Instance.Model != null )
		{
			Instance.Model.AddAction( name, caption, key, actionDelegate );
		}
	}

	public static void AddLabel( string caption )
	{
		AddLabel( caption, caption );
	}

	public static void AddLabel( string name, string caption )
	{
		// A fixed caption is wrapped in a function so static and live labels go through one path.
		AddLabel( name, () => { return caption; } );
	}

	public static void AddLabel( string name, Func<string> getLabelValue )
	{
		if( HasInstance && Instance.Model != null )
		{
			Instance.Model.AddLabel( name, getLabelValue );
		}
	}

    public static void RemoveItem( string name )
    {
	    if( HasInstance && Instance.Model != null )
        {
		    Instance.Model.RemoveItem( name );
        }
	}

	public static bool ToggleVal( string name )
	{
		if( HasInstance && Instance.Model != null )
		{
			return Instance.Model.ToggleVal( name );
		}

		return false;
	}

	public static void Close()
	{
		if( HasInstance && Instance.Model != null )
		{
			Instance.Model.Close();
		}
	}

	public override void Awake()
	{
		base.Awake();

	    mIsFullscreen = Screen.fullScreen;

		// The model is created first because both the keyboard presenter wired below and ShowUI
		// use it.
		Model = new CheatMenuModel();

		GameObject kbView = new GameObject( "KBView" );
		KBView = kbView.AddComponent<CheatKeyboardView>();
		kbView.transform.parent = transform;

		KBPresenter = new CheatKeyboardPresenter();
		KBView.SetPresenter( KBPresenter );
		KBPresenter.SetModel( Model );
		KBPresenter.ConnectView( KBView );
	}

	public void OnEnable()
	{
		// Unity runs Awake before OnEnable, so KBView is already set here. Disabling the view
		// stops its Update and with it every hotkey.
		KBView.enabled = true;
	}

	public void OnDisable()
	{
		KBView.enabled = false;
	}

    private void ShowUI()
    {
        GameObject uiCamera;
        // Without an object named GUI_Camera the menu does not open and the open flag is left
        // unchanged.
        if( ( uiCamera = GameObject.Find( "GUI_Camera" ) ) == null )
        {
            return;
        }

	    mCheatPopupIsOpen = true;

        GUIManager.ShowUI<CheatMenuView>( Model
            , OnCloseView
            , true
            , default( GameObject )
            , true
            , false
            , true ).Then
            (
                ( CheatMenuView view ) =>
                {
                    // The view is known only after the promise resolves, so UIView stays unset
                    // until then.
                    this.UIView = view;
                }
            ).Done();
    }

    private void OnCloseView()
    {
	    mCheatPopupIsOpen = false;
        if( UIView == null )
        {
            return;
        }
    }
}
