using System;
using UnityEngine;

[RequireComponent(typeof(PlayMakerFSM))]
[RequireComponent(typeof(Animator))]
public class PlayMakerAnimatorMoveProxy : MonoBehaviour
{
	public bool applyRootMotion;

	/// <summary>
	/// This Message is sent to the MonoBehaviour Script whenever the Animator Component
	/// updates the Transform.  This Message is ONLY sent if the Animator Component is 
	/// attached to the same GameObject as this Monobehaviour Script.
	/// </summary>
	private void OnAnimatorMove()
	{
		// Defining this callback hands root motion to scripts, so movement happens only if a
		// subscriber applies it.
		if (OnAnimatorMoveEvent != null)
		{
			OnAnimatorMoveEvent();
		}
	}

	public event Action OnAnimatorMoveEvent;
}
