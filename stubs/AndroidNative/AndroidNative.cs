// Stand-in for Stan's Android Native plugin with Google Play Games (SA_Singleton, GooglePlayConnection, GooglePlayManager, native dialogs): never connected; native dialogs answer as closed.
using System;
using System.Collections.Generic;
using UnionAssets.FLE;
using UnityEngine;

/// <summary>
/// One hidden component of type T, made on first use and again after the old one was destroyed
/// (as when the engine is reset).
/// </summary>
public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	static T sInstance;

	public static T instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<T>();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// True once the component was made and then destroyed.
	/// </summary>
	public static bool IsDestroyed { get { return !ReferenceEquals(sInstance, null) && sInstance == null; } }
}

/// <summary>
/// The Google Play Games connection. There is no Google Play service: connect leaves the state
/// disconnected and no "player_connected" event is ever sent.
/// </summary>
public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

	public void connect()
	{
	}

	public void disconnect()
	{
		state = GPConnectionState.STATE_DISCONNECTED;
	}
}

/// <summary>
/// Player and achievements of Google Play Games; with no connection there is no player and no
/// achievement, and the achievement calls change nothing.
/// </summary>
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	readonly Dictionary<string, GPAchievement> mAchievements = new Dictionary<string, GPAchievement>();

	public GooglePlayerTemplate player { get { return null; } }

	public Dictionary<string, GPAchievement> achievements { get { return mAchievements; } }

	public void LoadAchievements()
	{
	}

	public void IncrementAchievementById(string achievementId, int numsteps)
	{
	}

	public void UnlockAchievementById(string achievementId)
	{
	}

	public void ShowAchievementsUI()
	{
	}

	public void ResetAllAchievements()
	{
	}
}

public class GooglePlusAPI : SA_Singleton<GooglePlusAPI>
{
	/// <summary>
	/// No account is signed in, so there is none to clear.
	/// </summary>
	public void ClearDefaultAccount()
	{
	}
}

public class ImmersiveMode : SA_Singleton<ImmersiveMode>
{
	/// <summary>
	/// Hides the system bars on a device; there are none here.
	/// </summary>
	public void EnableImmersiveMode()
	{
	}
}

public class GPAchievement
{
	public int currentSteps;
	public GPAchievementType type;
}

public class GooglePlayerTemplate
{
	public string playerId;
	public string name;
	public bool hasIconImage;
	public bool hasHiResImage;
	public string iconImageUrl;
	public string hiResImageUrl;
}

public static class AndroidNativeUtility
{
	/// <summary>
	/// The native busy indicator; nothing is drawn.
	/// </summary>
	public static void ShowPreloader(string title, string message)
	{
	}

	public static void HidePreloader()
	{
	}
}

/// <summary>
/// A native message box with one button. Nobody can press it: it is dismissed on the next frame,
/// which runs OnComplete.
/// </summary>
public class AndroidMessage : MonoBehaviour
{
	public event Action OnComplete;

	public static AndroidMessage Create(string title, string message, string ok)
	{
		GameObject go = new GameObject("AndroidMessage");
		DontDestroyOnLoad(go);
		return go.AddComponent<AndroidMessage>();
	}

	void Update()
	{
		Destroy(gameObject);
		if (OnComplete != null)
		{
			OnComplete();
		}
	}
}

/// <summary>
/// A native yes/no dialog. Nobody can answer it: it closes on the next frame with
/// AndroidDialogResult.CLOSED.
/// </summary>
public class AndroidDialog : MonoBehaviour
{
	public event Action<AndroidDialogResult> OnComplete;

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		GameObject go = new GameObject("AndroidDialog");
		DontDestroyOnLoad(go);
		return go.AddComponent<AndroidDialog>();
	}

	void Update()
	{
		Destroy(gameObject);
		if (OnComplete != null)
		{
			OnComplete(AndroidDialogResult.CLOSED);
		}
	}
}
