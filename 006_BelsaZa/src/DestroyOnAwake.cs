using UnityEngine;

/// <summary>
/// Dummy for testing purpose -> autodestruction
/// </summary>
public class DestroyOnAwake : MonoBehaviour
{

	void Awake()
	{
		// Removes the whole object, not just this component.
		Object.Destroy(gameObject);
	}
}
