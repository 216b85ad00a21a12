using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named pools of GameObjects copied from a prefab. Freed objects are deactivated and handed out
/// again by Get; an object no pool gave out is destroyed when freed.
/// </summary>
public static class GameObjectPool
{
	private static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();
	private static readonly Dictionary<string, Stack<GameObject>> sFreeObjects = new Dictionary<string, Stack<GameObject>>();
	private static readonly Dictionary<GameObject, string> sPoolOfObject = new Dictionary<GameObject, string>(ReferenceEqualityComparer.Instance);

	public static void SetPrefab(string poolName, GameObject prefab)
	{
		sPrefabs[poolName] = prefab;
	}

	/// <summary>
	/// Makes count inactive copies ready under parent (null for the scene root).
	/// </summary>
	public static void Reserve(int count, string poolName, Transform parent)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject go = Create(poolName, parent);
			go.SetActive(false);
			GetFreeObjects(poolName).Push(go);
		}
	}

	/// <summary>
	/// An active object of the pool: a freed one when there is one still alive, else a new copy.
	/// </summary>
	public static GameObject Get(string poolName)
	{
		Stack<GameObject> free = GetFreeObjects(poolName);
		while (free.Count > 0)
		{
			GameObject go = free.Pop();
			// Objects destroyed with their scene are dropped.
			if (go != null)
			{
				go.SetActive(true);
				return go;
			}
			sPoolOfObject.Remove(go);
		}

		GameObject created = Create(poolName, null);
		created.SetActive(true);
		return created;
	}

	public static void Free(GameObject go)
	{
		string poolName;
		if (!sPoolOfObject.TryGetValue(go, out poolName))
		{
			Object.Destroy(go);
			return;
		}

		go.SetActive(false);
		Stack<GameObject> free = GetFreeObjects(poolName);
		if (!free.Contains(go))
		{
			free.Push(go);
		}
	}

	private static GameObject Create(string poolName, Transform parent)
	{
		GameObject prefab;
		if (!sPrefabs.TryGetValue(poolName, out prefab) || prefab == null)
		{
			throw new System.InvalidOperationException("GameObjectPool: no prefab set for pool " + poolName);
		}

		GameObject go = (GameObject)Object.Instantiate(prefab, parent);
		sPoolOfObject[go] = poolName;
		return go;
	}

	private static Stack<GameObject> GetFreeObjects(string poolName)
	{
		Stack<GameObject> free;
		if (!sFreeObjects.TryGetValue(poolName, out free))
		{
			free = new Stack<GameObject>();
			sFreeObjects[poolName] = free;
		}
		return free;
	}
}
