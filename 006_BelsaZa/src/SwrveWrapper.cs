/*
 * A static facade that forwards analytics, user and resource calls to a strategy object held by
 * the persistent singleton instance. Every static member first checks HasInstance. With no
 * instance, calls and setter assignments are silently dropped, and getters return 0 or an empty
 * string. The strategy is a SwrveReplacementStrategy, created with the instance and initialized in
 * Start.
 */
using System.Collections.Generic;
using CoreEngine;
using UnityEngine;
using System;

public class SwrveWrapper : PersistentSceneSingleton< SwrveWrapper >
{
    /// <summary>
    /// Handlers added while no instance exists are dropped and never attached later, so subscribe
    /// only after the singleton exists.
    /// </summary>
    public static event Action OnSessionStart
    {
        add
        {
            if ( HasInstance )
                Instance.mStrategy.OnSessionStart += value;
        }
        remove
        {
            if ( HasInstance )
                Instance.mStrategy.OnSessionStart -= value;
        }
    }

    private void Start()
    {
        // The strategy is created with the instance, so static calls made before Start reach it.
        mStrategy.Init();
    }

    /// <summary>
    /// This is the only strategy ever assigned, and nothing in this class replaces it.
    /// </summary>
    private ISwrveStrategy mStrategy = new SwrveReplacementStrategy();

    public static bool UseSwrveSdk
    {
        get {
            // Constant, so it reads false even when no instance exists.
            return false;
        }
    }

    public static int GameId
    {
        get
        {
            return HasInstance ? Instance.mStrategy.GameId : 0;
        }
    }

    public static string ApiKey
    {
        get
        {
            return HasInstance ? Instance.mStrategy.ApiKey : string.Empty;
        }
    }

    public static string UserId
    {
        get
        {
            return HasInstance ? Instance.mStrategy.UserId : string.Empty;
        }
    }

    /// <summary>
    /// Write-only, and an assignment made before the instance exists is lost rather than stored.
    /// </summary>
    public static Action ResourcesUpdatedCallback
    {
        set
        {
            if ( HasInstance )
                Instance.mStrategy.ResourcesUpdatedCallback = value;
        }
    }

    /// <summary>
    /// Invokes the same strategy Init that Start calls, so calling this after Start initializes the
    /// strategy a second time.
    /// </summary>
    public static void Init()
    {
        if ( HasInstance )
            Instance.mStrategy.Init();
    }

    /// <summary>
    /// A null payload is passed through to the strategy unchanged.
    /// </summary>
    public static void NamedEvent( string name, Dictionary< string, string > payload = null )
    {
        if ( !HasInstance )
            return;

        Instance.mStrategy.NamedEvent( name, payload );
    }

    public static void SwitchUser( string newSwrveId )
    {
        if ( !HasInstance )
            return;

        Instance.mStrategy.SwitchUser( newSwrveId );
    }

    /// <summary>
    /// With no instance neither callback fires, so a caller waiting on onResult or onError gets no
    /// reply at all.
    /// </summary>
    public static void GetUserResources(
        Action< Dictionary< string, Dictionary< string, string > >, string > onResult,
        Action< Exception > onError )
    {
        if ( !HasInstance )
            return;

        Instance.mStrategy.GetUserResources( onResult, onError );
    }

    public static void SendIAMEvent( string eventName, bool forceThroughTutorial = false )
    {
        if ( !HasInstance )
            return;

        Instance.mStrategy.SendIAMEvent( eventName, forceThroughTutorial );
    }

    public static void MainMenuLoaded()
    {
        if ( !HasInstance )
            return;

        Instance.mStrategy.MainMenuLoaded();
    }

    public static void GetSwrveLocation( Taldavex.IContext context )
    {
        if ( !HasInstance )
            return;

        Instance.mStrategy.GetSwrveLocation( context );
    }
}
