/*
 * Do-nothing implementation of the marker state interface. Every member has an empty body, so
 * calls made while no real state is set change nothing.
 */
using BelsaZa;
using UnityEngine;


public class WorldmapMarkerNull : IWorldmapMarkerState {
    public void EnterState(IWorldmapMarkerView worldmapMarkerView) { }
    public void LeaveState(IWorldmapMarkerView worldmapMarkerView) { }
    public void OnDeselect() { }
    public void OnCurrentChanged(bool isCurrent) { }
    public void OnZoomChanged(float zoomPower) { }
    public void OnDownloadProgressChanged(float progress) { }
    public void SetTranstion(IWorldmapMarkerView view, WorldmapMarkerState previousState, WorldmapMarkerState nextState, Animation anim) { }
}
