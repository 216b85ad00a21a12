/*
 * Calls Setup once on each IHiddenObjectManipulationBehaviour on this object, then moves the
 * object onto its parent's origin.
 */
using UnityEngine;

public class HiddenObjectManipulation : MonoBehaviour
{
	public void Start()
	{
		object[] components = gameObject.GetComponents(typeof(IHiddenObjectManipulationBehaviour));
		foreach (object obj in components)
		{
			var hiddenObjectManipBehaviour = (IHiddenObjectManipulationBehaviour)obj;
			hiddenObjectManipBehaviour.Setup();
		}

		transform.localPosition = Vector3.zero;
	}
}
