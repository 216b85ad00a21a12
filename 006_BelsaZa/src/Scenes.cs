/*
 * Scene registry and loading base: every scene controller is a static singleton whose constructor
 * records its Unity scene name, so the current scene and jump targets can be looked up by name. A
 * scene change goes through PreLoad, which sets up and opens a loading, then LoadLevel, which
 * waits for any nested loading to be ready and loads through the Transition scene. PostLoad comes
 * last and is called by LoadLevelWithTransition with the scene that was current before. Background
 * music and the screen sleep timeout are shared static settings that each scene adjusts.
 */
using UnityEngine;
using Taldavex.Promise;
using System.Collections.Generic;
using Taldavex;
using System;
using FenteRa.Scene;

public abstract class Scenes
{
    /// <summary>
    /// This must stay declared before the scene fields: static initialisers run in order, and each
    /// scene constructor below writes into this map.
    /// </summary>
    private static readonly IDictionary<string, Scenes> ReverseSceneMap = new Dictionary<string, Scenes>();

    public static readonly FenteRa.Scene.HiddenObject HiddenObjectScene = new FenteRa.Scene.HiddenObject();
    public static readonly Scenes DialogScene = new FenteRa.Scene.Dialog();
    public static readonly Scenes CaseScene = new FenteRa.Scene.Case();
    public static readonly Scenes WorldMap = new FenteRa.Scene.WorldMap();
    public static readonly FenteRa.Scene.Minigame MinigameScene = new FenteRa.Scene.Minigame();
    public static readonly Scenes Wall = new FenteRa.Scene.Wall();

    public static readonly Scenes PreInit = new FenteRa.Scene.PreInit();
    public static readonly Scenes AppInit = new FenteRa.Scene.AppInit();
    public static readonly Scenes FlowTesting = new FenteRa.Scene.FlowTesting();
    public static readonly Scenes MainMenu = new FenteRa.Scene.MainMenu();
    public static readonly Scenes Cinematic = new FenteRa.Scene.Cinematic();
    public static readonly Scenes Sounds = new FenteRa.Scene.Sounds();

    public static readonly Scenes None = new FenteRa.Scene.None();
    public static readonly Scenes AnyScene = new FenteRa.Scene.AnyScene();

    public static Scenes CurrentSceneForAsset = null;

    public static Scenes CurrentScene { get { return CurrentSceneForAsset ?? SceneByName(Application.loadedLevelName); } }
    public static Scenes SceneByName(string name)
    {
        // Unknown names, and the names of scenes with a null UnityScene such as Wall, resolve to
        // None rather than failing.
        return ReverseSceneMap.ContainsKey(name) ? ReverseSceneMap[name] : Scenes.None;
    }

    public static bool SkipNextLoadingTransition { get; set; }

    public abstract string UnityScene { get; }

    protected Scenes()
    {
        // Scenes with no Unity scene (None, AnyScene, Wall) are not registered, and a later scene
        // with the same name would replace an earlier one. HiddenObject and Minigame register
        // their own names because their disable flags are false during construction.
        if (!string.IsNullOrEmpty(UnityScene))
        {
            ReverseSceneMap[UnityScene] = this;
        }
    }
    public virtual void Unload(TaskData currentTaskData) { }

    public virtual IPromise PreLoad(Scenes currentScene) { return Deferred<object>.Success(null); }
    public virtual IPromise PostLoad(Scenes previousScene) { return Deferred<object>.Success(null); }
    public virtual IPromise LoadLevel()
    {
        TaldavexSingleton.Context.Logger.Silly("Loading...");

        SetupPreferedScreenSleepTimeout();

        //If we don't start a loading, just load the level
        if (LoadingController.CallDepth == 0 || LoadingController.IsReady)
        {
            return LoadLevelWithTransition(this);
        }

        //If we're loading as a cascade of other previous loading, wait for the end of the most inner loading before deciding if we'll do a transition
        Deferred loadAfterCurrentLoadingWhenCurrentLoadingReady = new Deferred();
        // Declared as null first so the lambda can refer to itself and unsubscribe after its first
        // call, which makes it a one-shot handler.
        Action loadLevelWhenLoadingReady = null;
        loadLevelWhenLoadingReady = () => {
            LoadingController.BeginLoadEvent -= loadLevelWhenLoadingReady;
            loadAfterCurrentLoadingWhenCurrentLoadingReady.Resolve();
        };
        LoadingController.BeginLoadEvent += loadLevelWhenLoadingReady;

        return loadAfterCurrentLoadingWhenCurrentLoadingReady.ThenAsync(() =>
        {
            return LoadLevelWithTransition(this);
        });
    }

    private static IPromise LoadLevelWithTransition(Scenes self)
    {
        // Frame count and previous scene are captured before any scene change, since CurrentScene
        // reflects the new level afterwards.
        var beginFrame = Time.frameCount;
        var previousScene = CurrentScene;

        //If we skip the transition
        if (SkipNextLoadingTransition)
        {
            // Only this skip path flushes the running minigame, if there is one, before loading.
            global::Minigames.IMinigame minigame = global::Minigames.Internal.BaseMinigame.Instance;
            if (minigame != null)
            {
                minigame.ManualSceneFlush();
            }

            // The flag is cleared before loading, so it affects a single scene change.
            return Deferred<object>.Success(null)
                                    .Then(() => { SkipNextLoadingTransition = false; })
                                    .ThenAsync(() =>
                                    {
                                        return self.LoadSingleLevel();
                                    })
                                    .Finally(() =>
                                    {
                                        self.PostLoad(previousScene);
                                        if (Debug.isDebugBuild)
                                        {
                                            TaldavexSingleton.Context.Logger.Verbose(string.Format("LOADED {0} in {1} frames", self.UnityScene, Time.frameCount - beginFrame));
                                        }
                                    });
        }

        return Deferred<object>.Success(null)
                               .ThenAsync(() =>
                               {
                                   // Passing through the Transition level and UnloadUnusedAssets
                                   // releases the previous scene's unreferenced assets before the
                                   // target level is loaded.
                                   return Application.LoadLevelAsync("Transition").Promisify();
                               })
                               .ThenAsync(() =>
                               {
                                   return Resources.UnloadUnusedAssets().Promisify();
                               })
                               .ThenAsync(() =>
                               {
                                   return self.LoadSingleLevel();
                               })
                               .Finally(() =>
                               {
                                   // PostLoad is given the scene that was current before loading;
                                   // the debug log reports the frames taken, so a change begun at
                                   // frame 100 and finished at 160 logs 60.
                                   self.PostLoad(previousScene);
                                   if (Debug.isDebugBuild)
                                   {
                                       TaldavexSingleton.Context.Logger.Verbose(string.Format("LOADED {0} in {1} frames", self.UnityScene, Time.frameCount - beginFrame));
                                   }
                               });
    }

    private IPromise LoadSingleLevel()
    {
        return Application.LoadLevelAsync(UnityScene).Promisify();
    }

    protected IPromise<int> StartLoadingIfNotLoading()
    {
        // A loading that is already open is reused and its current depth returned, so nested scene
        // changes share one loading instead of opening another.
        if (LoadingController.CallDepth > 0)
        {
            return Deferred<int>.Success(LoadingController.CallDepth);
        }

        return LoadingController.BeginPromise();
    }

    private static string _currentMusic = string.Empty;
    public static string CurrentMusic
    {
        get { return _currentMusic; }
        set { _currentMusic = value; }
    }

    protected void PlayMusic(string musicName)
    {
        // Asking for the track that is already current does nothing. CurrentMusic is set at once,
        // so a delayed start plays whatever CurrentMusic holds when the fade ends.
        if (CurrentMusic != musicName)
        {
            CurrentMusic = musicName;
            // While a loading is running and music is meant to wait for the fade, the playlist
            // starts from a one-shot EndFadeEvent handler.
            if (LoadingController.IsLoading && LoadingController.MusicShouldWaitAfterFading)
            {
                Action onLoadingComplete = null;
                onLoadingComplete = () =>
                {
                    LoadingController.EndFadeEvent -= onLoadingComplete;
                    StartPlaylist();
                };
                LoadingController.EndFadeEvent += onLoadingComplete;
            }
            else
            {
                StartPlaylist();
            }
        }
    }

    protected void StartPlaylist()
    {
        // The main playlist controller is brought to volume 1 before CurrentMusic starts.
        AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1f, 0f);
        DarkTonic.MasterAudio.MasterAudio.StartPlaylist(CurrentMusic);
    }

    /// <summary>
    /// The default is the system setting; Dialog, HiddenObject, Minigame, PreInit and Cinematic
    /// override it with NeverSleep.
    /// </summary>
    virtual protected int PreferedSleepTimeout { get { return SleepTimeout.SystemSetting; } }

    protected void SetupPreferedScreenSleepTimeout()
    {
        Screen.sleepTimeout = PreferedSleepTimeout;
    }
}
