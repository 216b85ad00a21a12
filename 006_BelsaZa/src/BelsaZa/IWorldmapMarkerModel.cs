using System;
using BelsaZa;
using CoreEngine.Social;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Worldmap map icon presentation model.
/// </summary>
public interface IWorldmapMarkerModel : IDisposable, IGUIModel
{
    /// <summary>
	/// Occurs when the new status changed.
	/// </summary>
    event Action<bool> NewStatusChangedEvent;

	/// <summary>
	/// Occurs when the locked status changed.
	/// </summary>
	event Action<bool> LockedStatusChangedEvent;

	/// <summary>
	/// Occurs when the selected status changed.
	/// </summary>
	event Action<bool> SelectedChangedEvent;

    /// <summary>
    /// Occurs when the current status changed.
    /// </summary>
    event Action<bool> IsCurrentChangedEvent;

	/// <summary>
	/// Occurs when a zoom in/out is performed on the parent map.
	/// </summary>
	event Action<float> ZoomChangedEvent;

	/// <summary>
	/// Occurs when the download progress changed.
	/// </summary>
	event Action<float> DownloadProgressChangedEvent;

	/// <summary>
	/// Gets the case name.
	/// </summary>
	/// <value>The name.</value>
	string Name { get; }

	/// <summary>
	/// Gets the number of the case.
	/// </summary>
	/// <value>The number.</value>
	int Number { get; }

	/// <summary>
	/// Gets the number of star the player earned for this case.
	/// </summary>
	/// <value>The star count.</value>
	int StarCount { get; }

	/// <summary>
	/// Gets the total number of stars per case.
	/// </summary>
	/// <value>The star total.</value>
	int StarTotal { get; }

	/// <summary>
	/// Gets the position in the world map coordinates.
	/// </summary>
	/// <value>The position.</value>
	Vector2 Position { get; }

	/// <summary>
	/// Gets or sets a value indicating whether this is a new case or not.
	/// </summary>
	/// <value><c>true</c> if new; otherwise, <c>false</c>.</value>
    bool New { get; set; }

	/// <summary>
	/// Gets a value indicating whether this marker is locked.
	/// </summary>
	/// <value><c>true</c> if locked; otherwise, <c>false</c>.</value>
	bool Locked { get; set; }

	/// <summary>
	/// Gets a value indicating whether this marker represents the case at which the player is at.
	/// </summary>
	/// <value><c>true</c> if current; otherwise, <c>false</c>.</value>
	bool Current { get; set; }

	/// <summary>
	/// Gets a value indicating whether this marker is selected.
	/// </summary>
	/// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
	bool Selected { get; set; }

	/// <summary>
	/// Gets or sets the download progress.
	/// </summary>
	/// <value>The download progress.</value>
	float DownloadProgress { get; set; }

	/// <summary>
	/// Gets the amount of bytes required to download in order to play the case.
	/// </summary>
	/// <value>The case total bytes.</value>
	long CaseTotalBytes { get; }

	/// <summary>
	/// Gets the friends at case.
	/// </summary>
	/// <value>The friends at case.</value>
	System.Collections.Generic.List<UserDetail> FriendsAtCase { get; }

	/// <summary>
	/// Gets a value indicating whether this marker represents a coming soon case.
	/// </summary>
	/// <value><c>true</c> if is coming soon; otherwise, <c>false</c>.</value>
	bool ComingSoon { get; }

	/// <summary>
	/// Gets a value indicating whether this marker represents a translated case.
	/// </summary>
	/// <value><c>true</c> if is translated; otherwise, <c>false</c>.</value>
	bool Translated { get; }

	/// <summary>
	/// Gets a value indicating whether this <see cref="IWorldmapMarkerModel"/> is mastered.
	/// </summary>
	/// <value><c>true</c> if mastered; otherwise, <c>false</c>.</value>
	bool Mastered{ get; }

	/// <summary>
	/// Gets the zoom power used to display the case thumbnail.
	/// </summary>
	/// <value>The zoom power.</value>
	float ZoomPower { get; }

	/// <summary>
	/// Gets a value indicating whether this <see cref="IWorldmapMarkerModel"/> is closable.
	/// </summary>
	/// <value><c>true</c> if closable; otherwise, <c>false</c>.</value>
	bool Closable { get; }

	/// <summary>
	/// Forces a download progress value.
	/// </summary>
	/// <param name="progress">Progress.</param>
	void ForceDownloadProgress (float progress);


	/// <summary>
	/// Raised when a player clicks on a map icon
	/// </summary>
	void OnClicked ();
}
}
