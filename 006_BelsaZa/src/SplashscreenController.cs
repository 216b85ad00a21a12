/*
 * Runs the splash scene. Awake copies device-ID suffixes from persisted file names into a player
 * pref when the keychain ID is empty, then initialises PlayMaker and loads the sound scene if
 * needed. Start waits for the cache, keeps the object across scene loads, replaces any earlier
 * instance and plays the splash after the locales load. Screen presses skip ahead or load the next
 * scene, and the static FadeOut later hides the splash through the single tracked instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using System.IO;
using CoreEngine.BundleManager;


public class SplashscreenController : MonoBehaviour
{
	#region Data
	private const string LoadingAnimationName = "SplashScreenLoading";
	private const string FadeOutAnimationName = "SplashScreenFadeOut";
	private const string FenteraIntroStinger = "Fentera_Intro_Stinger";

	/// <summary>
	/// Sorted in Start. OnScreenPress jumps to the first offset later than the current animation
	/// time: a press at 0.2 jumps to 0.35, and a press at 0.5 loads the next scene.
	/// </summary>
	public List <float> mSkipPositions = new List<float>() {0.35f};	// Time offset at which the skip can be performed.

	[SerializeField] private Camera mSplashScreenCamera;
	[SerializeField] private GameObject mEventSystem;
	[SerializeField] private Text mLegalNotifA;
	[SerializeField] private Text mLegalNotifB;
	[SerializeField] private GameObject mGameLogo;
	[SerializeField] private GameObject mCharacterAlpha;
	[SerializeField] private GameObject mCharacterBeta;
	[SerializeField] private Text[] mLoadingPoints;
	[SerializeField] private Animation mLoadingPointsAnimation;

	// Instance instantiated from controller itself while this scene is being loaded.
	private static SplashscreenController mInstance;

	/// <summary>
	/// Index of the highlighted loading point. -1 means the loading-point cycle is not running,
	/// which both FadeOut and ChangeRedPoint test.
	/// </summary>
	private int mCurrentPoint = -1;

	/// <summary>
	/// Read from player prefs as an int; only the value 1 counts as completed.
	/// </summary>
	private int mIsFTUECompleted;
	private bool mIsLoadingNextScene;

	private bool mHasFadeOut;

	public static bool HasFadeOut
	{
		// True when no splash instance exists, so callers that wait on the fade are not held up
		// once the splash is gone.
		get{ return mInstance == null || mInstance.mHasFadeOut; }
	}

	private bool IsFTUECompleted
	{
		get{ return mIsFTUECompleted == 1; }
	}
	#endregion
	
	#region Loading_Screen

	private void Awake()
	{
		// We extract Swrve IDs from the storage to save them in a PlayerPref for device info access.
		string swrveIds = string.Empty;
		
		if(string.IsNullOrEmpty( SystemInfoHelperBinding.KeychainDeviceID ))
		{
			string[] filePaths = Directory.GetFiles(Application.persistentDataPath);
			
			foreach (string item in filePaths)
			{
				string fileName = Path.GetFileName(item);
				if(fileName.StartsWith("Swrve_DeviceId"))
				{
					if (swrveIds != string.Empty)
					{
						swrveIds += "!";
					}
					
					// The prefix is 14 characters long, so Substring(14) keeps only the part after
					// it; several matching files are joined with '!'.
					swrveIds += fileName.Substring(14);
				}
			}

			PlayerPrefs.SetString("ExtractedSwrveDeviceID", swrveIds);
			PlayerPrefs.Save();
		}

		InitializePlayMaker();
		new GameObject("DeepLinkInit",typeof(DeepLinkInit));

		if (AudioSettingsManager.IsInitialized == false)
		{
			Debug.Log("Loading Sounds...");
			Application.LoadLevelAdditive("Sounds");
		}
	}

	public IEnumerator Start()
	{

		while (!Caching.ready)
		{
			yield return null;
		}
		
		DontDestroyOnLoad(gameObject);
		SA_Singleton<ImmersiveMode>.instance.EnableImmersiveMode();
	
		// A previous splash kept alive by DontDestroyOnLoad is destroyed, so only one instance is
		// ever tracked.
		if(mInstance != null)
		{
			mInstance.CleanUp();
		}
		mInstance = this;

		mSkipPositions.Sort();
		mIsFTUECompleted = PlayerPrefs.GetInt( "FTUECompleted", 0 );

		LocalizationManager.LoadEmbeddedLocals(OnLocalesLoaded);
	}

	private void OnLocalesLoaded()
	{
		SetSplashscreenLocales();
		GetComponent<Animation>().Play();
	}
	
	private void SetSplashscreenLocales()
	{
		mLegalNotifA.GetComponent<Localizer>().SetLocale();
	}
	
	public void OnScreenPress()
	{
		if( !IsFTUECompleted )
		{
			return;
		}

		float currentTimeOffset = GetComponent<Animation>()[GetComponent<Animation>().clip.name].time;
	
		foreach (float timeOffset in mSkipPositions)
		{
			if(currentTimeOffset < timeOffset)
			{
				GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = timeOffset;
				GetComponent<Animation>().Sample();

				return;
			}
		}

		LoadNextScene();
	}
	
	public void LoadNextScene()
	{
		// Prevents repeated presses or calls from starting the load twice.
		if(!mIsLoadingNextScene)
		{
			mIsLoadingNextScene = true;
			// For a queued cinematic task, the splash is destroyed at once and navigation
			// continues behind a generic loading screen. Otherwise input is disabled and the
			// loading animation plays.
			if( NavigationController.CurrentTaskData != null && NavigationController.CurrentTaskData.Scene == Scenes.Cinematic )
			{
				LoadingController.ForceSpecificLoading(LoadingController.LoadingScreenType.Generic);
				CleanUp();
				NavigationController.LoadNextQueuedScene();
			}
			else
			{
				mInstance.mEventSystem.SetActive(false);
				GetComponent<Animation>().Play( LoadingAnimationName );
				
				if( IsFTUECompleted )
				{
					Scenes.PreInit.LoadLevel().Done();
				}
				else
				{
					mLoadingPointsAnimation.Play();
					
					// Starts at the last point, so the first ChangeRedPoint step moves the
					// highlight colour from the last point to index 0.
					mCurrentPoint = mLoadingPoints.Length - 1;
					StartCoroutine( ChangeRedPoint() );
					
					StartCoroutine( LoadPreinit( mLoadingPointsAnimation.clip.length ) );
				}
			}
		}
	}
	
	private IEnumerator ChangeRedPoint()
	{
		yield return new WaitForSeconds( 0.5f );
		
		// It might happen that (since these codes are sequential) that while this coroutine is waiting, the currentPoint will be equals to -1, which will throw
		// an exception saying that the thread has exited. Although it doesn't harm the applications, it will create 10 warning on the editor.
		// Hence this if.
		if( mCurrentPoint != -1 )
		{
			// Every 0.5 s this moves the current point's colour to the next point, wrapping at the
			// end, and then restarts itself. It stops once FadeOut sets mCurrentPoint to -1.
			Color tmpColor = mLoadingPoints [mCurrentPoint].color;
			mLoadingPoints [mCurrentPoint].color = new Color (255f, 255f, 255f, 0.6f);
			
			mCurrentPoint++;
			if(mCurrentPoint == mLoadingPoints.Length)
			{
				mCurrentPoint = 0;
			}

			mLoadingPoints [mCurrentPoint].color = tmpColor;
			
			StartCoroutine( ChangeRedPoint() );
		}
	}
	
	private IEnumerator LoadPreinit( float delay )
	{
		yield return new WaitForSeconds( delay );
		
		Scenes.PreInit.LoadLevel().Done();
	}
	
	public void CleanUp()
	{
		if( mSplashScreenCamera != null )
		{
			Destroy(mSplashScreenCamera);
		}
		Destroy( gameObject );
	}
	
	public void OnDestroy()
	{
		// Clears the static reference only if it still points here, so a newer instance set in
		// Start is kept.
		if( mInstance == this )
		{
			mInstance = null;
		}
	}

	public static void FadeOut()
	{
		MasterAudio.FadeOutAllOfSound(FenteraIntroStinger, 1.0f);
		if( mInstance != null )
		{
			if(mInstance.mCurrentPoint != -1 )
			{
				mInstance.mHasFadeOut = true;
				mInstance.mCurrentPoint = -1;

				mInstance.mLoadingPointsAnimation[mInstance.mLoadingPointsAnimation.clip.name].speed = -1.0f;
				mInstance.mLoadingPointsAnimation.Play();
			}

			// Hides the characters or the logo, depending on the completion flag, before the
			// fade-out clip plays.
			mInstance.PrepareToFadeOut();
			mInstance.GetComponent<Animation>().Play( FadeOutAnimationName );
		}
	}
	
	public void PrepareToFadeOut()
	{
		if( IsFTUECompleted )
		{
			mCharacterAlpha.SetActive( false );
			mCharacterBeta.SetActive( false );
		}
		else
		{
			mGameLogo.SetActive( false );
		}
	}

	public void FenteraLogoSoundCue()
	{
		MasterAudio.PlaySound(FenteraIntroStinger);
	}

	private void InitializePlayMaker()
	{
		PlayMakerGlobals.Initialize();
	}
	#endregion
}
