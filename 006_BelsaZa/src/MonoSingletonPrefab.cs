using System.Collections.Generic;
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

	/// <summary>
	/// Flattens a dictionary into the parallel key and value lists the inspector serialises.
	/// </summary>
	protected void PrepareDictionary<TKey, TValue>(Dictionary<TKey, TValue> dictionary, out List<TKey> keys, out List<TValue> values)
	{
		keys = new List<TKey>(dictionary.Keys);
		values = new List<TValue>(dictionary.Values);
	}

	/// <summary>
	/// Rebuilds the dictionary from the parallel lists, pairing them by index.
	/// </summary>
	protected void InitDictionary<TKey, TValue>(List<TKey> keys, List<TValue> values, out Dictionary<TKey, TValue> dictionary)
	{
		dictionary = new Dictionary<TKey, TValue>();
		for (int i = 0; i < keys.Count; i++)
		{
			dictionary[keys[i]] = values[i];
		}
	}
}
