using System;
using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Tutorial halo presentation model.
/// </summary>
public interface ITutorialHaloModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Occurs when focus events are done.
	/// </summary>
	event Action FocusDoneEvent;

	/// <summary>
	/// Gets or sets the owner presenter.
	/// </summary>
	/// <value>The owner presenter.</value>
	TutorialHaloPresenter Presenter { set; }

	/// <summary>
	/// Gets a value indicating whether this <see cref="ITutorialHaloModel"/> is active.
	/// </summary>
	/// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
    bool IsActive { get; }

	/// <summary>
	/// Fades the halo in.
	/// </summary>
	void FadeIn ();

	/// <summary>
	/// Fades the halo out.
	/// </summary>
	void FadeOut ();

	/// <summary>
	/// Focuses on an anchored position.
	/// </summary>
	/// <param name="target">Target position.</param>
	/// <param name="scale">Scale.</param>
	void FocusOn (Vector2 target, Vector2 scale);

	/// <summary>
	/// Focuses out from an anchored position.
	/// </summary>
	/// <param name="source">Source position.</param>
	/// <param name="scale">Scale.</param>
	void FocusOut (Vector2 source, Vector2 scale);

	/// <summary>
	/// Raised when one focus is done.
	/// </summary>
	void OnFocusDone ();
}
}
