using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Worldmap map icon view.
/// </summary>
public interface IWorldmapMarkerView : IGUIView
{
	/// <summary>
	/// Gets or sets the presentation model.
	/// </summary>
	/// <value>The model.</value>
	IWorldmapMarkerModel Model {get; set;}

	/// <summary>
	/// Sets the status.
	/// </summary>
	/// <value>The status.</value>
    WorldmapMarkerPresenter.Status Status {set;}

	/// <summary>
	/// Gets or sets the game object representing the marker.
	/// </summary>
	/// <value>The marker node.</value>
	GameObject MarkerNode { get; set; }

	/// <summary>
	/// Gets the container displayed along the marker.
	/// </summary>
	/// <value>The info popup container, always displayed to the right of its View.</value>
	GameObject CaseInfoPopupContainer { get; }

	/// <summary>
	/// Gets a value indicating whether this <see cref="IWorldmapMarkerView"/> is closable.
	/// </summary>
	/// <value><c>true</c> if closable; otherwise, <c>false</c>.</value>
	bool Closable { get; }

	/// <summary>
	/// Closes the case info popup.
	/// </summary>
	void Close();

	/// <summary>
	/// Raised when this marker is clicked.
	/// </summary>
	void OnClicked ();

	/// <summary>
	/// Changes the marker state.
	/// </summary>
	/// <param name="newState">New state.</param>
    void ChangeState(WorldmapMarkerState newState);

	/// <summary>
	/// Raised when the selection status changed.
	/// </summary>
	/// <param name="selected">If set to <c>true</c> A case info is displayed.</param>
    void OnSelectedChanged(bool selected);

	/// <summary>
	/// Raised when the status current status is changed.
	/// </summary>
	/// <param name="isCurrent">If set to <c>true</c> This case becomes the current one.</param>
    void OnCurrentChanged(bool isCurrent);

	/// <summary>
	/// Raised when a zoom in/out is performed on the parent map.
	/// </summary>
	/// <param name="zoomPower">A value which can be 0f, 1f, 2f, 3f, ... or 0f, -1f, -2f, -3f, ...</param>
    void OnZoomChanged(float zoomPower);

	/// <summary>
	/// Raised when the download progress changed.
	/// </summary>
	/// <param name="progress">Progress.</param>
    void OnDownloadProgressChanged(float progress);

	/// <summary>
	/// Initializes the friend progression markers (cf. /_Marker style/_Container of the WorldMap component in the Unity Inspector).
	/// </summary>
	void InitFriendProgression ();

	/// <summary>
	/// Changes the visibility of the image for this marker.
	/// </summary>
	/// <param name="hidden">If set to <c>true</c> hidden.</param>
	void ChangePhotoVisibility (bool hidden);
}
}
