using UnityEngine;

/// <summary>
/// A MonoBehaviour that lives once, on an object placed in the scene (or a prefab instance):
/// Awake makes it the Instance and calls OnAwake; OnDestroy clears it.
/// </summary>
public abstract class MonoSingletonPrefab<T> : MonoBehaviour where T : MonoSingletonPrefab<T>
{
	private static T mInstance;

	public static T Instance
	{
		get { return mInstance; }
	}

	protected virtual void Awake()
	{
		mInstance = (T)this;
		OnAwake();
	}

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}
}
