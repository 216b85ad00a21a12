/*
 * Pools GameObjects in a stack under this component's transform and deactivates them while they
 * are stored, if AutoActive is set.
 */
using System.Collections;
using UnityEngine;

public class GenericGameObjectPool : MonoBehaviour
{
	private readonly Stack objects;
	public bool AutoActive = true;

	public GenericGameObjectPool()
	{
		this.objects = new Stack();
	}

	public void Allocate(GameObject obj, int number)
	{
		for (int i = 0; i < number; i++)
		{

			GameObject go = (GameObject)Instantiate(obj);
			go.name = obj.name;

			Add(go);
		}
	}

	/// <summary>
	/// The argument is used only when the stack is empty; otherwise the most recently added object
	/// is returned, whatever it was created from.
	/// </summary>
	public GameObject Get(GameObject obj)
	{
		if (objects.Count == 0)
		{
			Allocate(obj, 1);
		}

		GameObject go = (GameObject)objects.Pop();

		if (AutoActive)
			go.SetActive(true);

		return go;
	}

	public void Add(GameObject obj)
	{
		if (AutoActive)
			obj.SetActive(false);

		obj.transform.SetParent(this.transform);
		// Resets the object's position relative to the pool, so objects taken from the pool start
		// at the pool's origin.
		obj.transform.localPosition = Vector3.zero;
		this.objects.Push(obj);
	}
}
