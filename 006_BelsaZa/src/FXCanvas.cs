using CoreEngine;
using UnityEngine;

/// <summary>
/// One off UI canvas we want to add objects as it's necessary
/// </summary>
public class FXCanvas : SceneSingleton<FXCanvas>
{
	public static void AddChild(GameObject objectToAdd)
	{
		// Without a scene instance the object keeps its current parent.
		if (HasInstance)
			objectToAdd.transform.SetParent(Instance.transform);
	}
}
