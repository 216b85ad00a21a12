using BelsaZa;
using UnityEngine;

/// <summary>
/// State contract for a worldmap marker. It is entered and left with its view, notified of
/// deselection and of changes to the current marker, zoom and download progress, and can set a
/// transition between two states with an Animation.
/// </summary>
public interface IWorldmapMarkerState
{
	void EnterState(IWorldmapMarkerView worldmapMarkerView);

	void LeaveState(IWorldmapMarkerView worldmapMarkerView);

	void OnDeselect();

	void OnCurrentChanged(bool isCurrent);

	void OnZoomChanged(float zoomPower);

	void OnDownloadProgressChanged(float progress);

	void SetTranstion(IWorldmapMarkerView view, WorldmapMarkerState previousState, WorldmapMarkerState nextState, Animation anim);
}
