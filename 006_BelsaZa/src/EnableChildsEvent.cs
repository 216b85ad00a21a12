/*
 * Enables the serialized behaviours, either all of them or one by index. EnableChildrens logs null
 * entries and skips them, and EnableChild logs indexes that are out of range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnableChildsEvent : MonoBehaviour
{
	[SerializeField]
	List<MonoBehaviour> mChildrens = new List<MonoBehaviour>();

	public void EnableChildrens()
	{
		foreach (MonoBehaviour child in mChildrens)
		{
			if (child != null)
				child.enabled = true;
			else
				Debug.LogError(" Null Children");
		}
	}

	public void EnableChild(int number)
	{
		if ((number < mChildrens.Count) && (number >= 0))
			mChildrens[number].enabled = true;
		else
			Debug.LogError("Child not found ["+number + "], Child count ["+ mChildrens.Count+"]");
	}
}
