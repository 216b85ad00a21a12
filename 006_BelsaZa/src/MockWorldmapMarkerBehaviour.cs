/*
 * Draws an immediate-mode debug panel whose buttons write straight into the mock model's
 * properties. Each press goes through that model's setters, which raise the matching change event
 * when the value changes. The model is assigned by MockWorldmapMarkerModel's constructor, and its
 * getter is private, so only this component reads it.
 */
using UnityEngine;


public class MockWorldmapMarkerBehaviour : MonoBehaviour {
    // Properties
    internal MockWorldmapMarkerModel Model { private get; set; }

    /// <summary>
    /// Draws controls for manipulating the model
    /// </summary>
    public void OnGUI() {
		// The panel covers the left 40% of the screen at full height; on a 1920-wide screen that
		// is 768 pixels.
		GUILayout.BeginArea(new Rect(0f, 0f, Screen.width * 0.4f, Screen.height));
		GUILayout.BeginVertical();

		// Locked
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Lock")) {
			Model.Locked = true;
		}
		if (GUILayout.Button("Unlock")) {
			Model.Locked = false;
		}
		GUILayout.EndHorizontal();

		// Current
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Current")) {
			Model.Current = true;
		}
		if (GUILayout.Button("Not current")) {
			Model.Current = false;
		}
		GUILayout.EndHorizontal();

		// Selected
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Select")) {
			Model.Selected = true;
		}
		if (GUILayout.Button("Deselect")) {
			Model.Selected = false;
		}
		GUILayout.EndHorizontal();

		// Is New
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("New")) {
			Model.New = true;
		}
		if (GUILayout.Button("Old")) {
			Model.New = false;
		}
		GUILayout.EndHorizontal();

		// Mastered
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Master")) {
			Model.Mastered = true;
		}
		if (GUILayout.Button("Un-master")) {
			Model.Mastered = false;
		}
		GUILayout.EndHorizontal();

		// DownloadProgress
		GUILayout.BeginHorizontal();
		// The values 0, 0.5, 1 and NaN land in the unlocked marker's not-downloaded, downloading,
		// downloaded and error branches.
		if (GUILayout.Button("Not downloaded")) {
			Model.DownloadProgress = 0f;
		}
		if (GUILayout.Button("Partial")) {
			Model.DownloadProgress = 0.5f;
		}
		if (GUILayout.Button("Downloaded")) {
			Model.DownloadProgress = 1f;
		}

		if (GUILayout.Button("Error")) {
			Model.DownloadProgress = float.NaN;
		}

		GUILayout.EndHorizontal();

		// ZoomPower
		GUILayout.BeginHorizontal();
		// 1 is above the 0.95 hiding threshold in WorldmapMarkerState and 0 is below it, so these
		// buttons toggle the zoom-out objects.
		if (GUILayout.Button("Zoom In")) {
			Model.ZoomPower = 1f;
		}

        if (GUILayout.Button("Zoom Out")) {
			Model.ZoomPower = 0f;


        }
        GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndArea();
    }
}
