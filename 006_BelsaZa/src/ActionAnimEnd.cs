/*
 * Raises OnAnimEnd to all subscribers when DoCallback is called, and the empty default handler
 * means the call works with no subscribers.
 */
using System;
using UnityEngine;

public class ActionAnimEnd : MonoBehaviour
{
	event Action mOnAnimEnd = () => {  };
	public event Action OnAnimEnd { add { mOnAnimEnd += value; } remove { mOnAnimEnd -= value; } }
	public void DoCallback()
	{
		mOnAnimEnd();
	}
}
