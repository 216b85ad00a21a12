/*
 * Draws two immediate-mode GUI buttons that turn the linked model's theater on or off.
 */
using UnityEngine;

public class MockAdsTheaterModelBehaviour : MonoBehaviour
{
	void OnGUI()
	{
		if (GUILayout.Button("SetStateEnabled"))
		{
			Model.ActivateTheater();
		}

		if (GUILayout.Button("SetStateDisabled"))
		{
			Model.DeactivateTheater();
		}
	}


    public MockAdsTheaterModel Model { get; set; }
}
