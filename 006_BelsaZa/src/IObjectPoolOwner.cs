using UnityEngine;

/// <summary>
/// Pool owner that is notified with the GameObject when a pooled object is freed.
/// </summary>
public interface IObjectPoolOwner
{
	void NotifyObjectFreed(GameObject go);
}
