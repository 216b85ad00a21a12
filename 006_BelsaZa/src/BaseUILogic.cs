using UnityEngine;

/// <summary>
/// One state of a scene's state graph (a PlayMakerFSM on this object or a parent): the graph calls
/// EnterState when it enters the state, UpdateState each frame while in it and ExitState when it
/// leaves; Finish sends the graph FINISHED to take the state's way out.
/// </summary>
public abstract class BaseUILogic : MonoBehaviour
{
	public virtual void EnterState()
	{
	}

	public virtual void UpdateState()
	{
	}

	public virtual void ExitState()
	{
	}

	/// <summary>
	/// A state outside any graph has nowhere to go, and finishing it does nothing.
	/// </summary>
	public void Finish()
	{
		PlayMakerFSM fsm = GetComponentInParent<PlayMakerFSM>();
		if (fsm != null)
		{
			fsm.SendEvent("FINISHED");
		}
	}
}
