using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A pool of copies of one ObjectPoolItem prefab, made inactive beside the owner. It starts with
/// initialSize copies and makes growSize more whenever it runs out. The owner hears of each freed
/// object.
/// </summary>
public class ObjectPool : IDisposable
{
	private readonly IObjectPoolOwner mOwner;
	private readonly ObjectPoolItem mPrefab;
	private readonly int mGrowSize;
	private readonly Transform mParent;
	private readonly List<GameObject> mAllObjects = new List<GameObject>();
	private readonly Stack<GameObject> mFreeObjects = new Stack<GameObject>();

	public ObjectPool(IObjectPoolOwner owner, ObjectPoolItem prefab, int initialSize, int growSize)
	{
		mOwner = owner;
		mPrefab = prefab;
		mGrowSize = Math.Max(1, growSize);
		Component ownerComponent = owner as Component;
		mParent = ownerComponent != null ? ownerComponent.transform : null;
		Grow(initialSize);
	}

	public GameObject GetObject()
	{
		if (mFreeObjects.Count == 0)
		{
			Grow(mGrowSize);
		}

		GameObject go = mFreeObjects.Pop();
		go.SetActive(true);
		return go;
	}

	public void FreeObject(GameObject go)
	{
		if (!mAllObjects.Contains(go) || mFreeObjects.Contains(go))
		{
			return;
		}

		go.SetActive(false);
		if (mParent != null)
		{
			go.transform.SetParent(mParent, false);
		}
		mFreeObjects.Push(go);

		if (mOwner != null)
		{
			mOwner.NotifyObjectFreed(go);
		}
	}

	/// <summary>
	/// Destroys every copy the pool made, given out or not.
	/// </summary>
	public void Dispose()
	{
		foreach (GameObject go in mAllObjects)
		{
			if (go != null)
			{
				Object.Destroy(go);
			}
		}
		mAllObjects.Clear();
		mFreeObjects.Clear();
	}

	private void Grow(int count)
	{
		for (int i = 0; i < count; i++)
		{
			ObjectPoolItem item = Object.Instantiate(mPrefab, mParent);
			item.gameObject.SetActive(false);
			mAllObjects.Add(item.gameObject);
			mFreeObjects.Push(item.gameObject);
		}
	}
}
