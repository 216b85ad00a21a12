using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Events;
using FenteRa.SocialEngine.Datums;
using CoreEngine.ExceptionHandling;
using CoreEngine.Loader;
using CoreEngine.Loader.Bundle;
using Taldavex;
using Taldavex.Singleton;
using UnityEngine;

/// <summary>
/// Startup step that loads the AppInit scene on top of the current one.
/// </summary>
public class PreInit : MonoBehaviour
{
    private bool mFatalError = false;

    public PreInit()
    {
    }

    public void Awake()
    {
    }

    // Kicks off the whole process starting with the AppInit scene (in BaseScene)
    // We need to make sure the Start function is called before OnApplicationPause on mobile 
    // (Script order is not relevant anymore in 5.6.4p1 on iOS)
    private void Start()
    {
        // Nothing in this class sets mFatalError, so this return only takes effect if a subclass
        // or serialized state changes it.
        if (mFatalError) return;


        // Time tracking is initialised before AppInit starts loading, so time spent loading is
        // counted.
        GameSpentTime.Instance.Init();
        Debug.Log("Loading AppInit...");
        Application.LoadLevelAdditiveAsync("AppInit");
    }
}
