using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Tutorial halo view.
/// </summary>
public interface ITutorialHaloView : IGUIView
{
	/// <summary>
	/// Gets a value indicating whether the halo overlay is in screen.
	/// </summary>
	/// <value><c>true</c> if this instance is halo active; otherwise, <c>false</c>.</value>
	bool IsHaloActive { get; }

	/// <summary>
	/// Plays the focus in from a position.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="scale">Scale.</param>
	void PlayTo (Vector2 target, Vector2 scale);

	/// <summary>
	/// Plays the focusa way from a position.
	/// </summary>
	/// <param name="source">Source position.</param>
	/// <param name="scale">Scale macro.</param>
	void PlayFrom (Vector2 source, Vector2 scale);

	/// <summary>
	/// It makes the halo eclipse.
	/// </summary>
	void FadeIn ();

	/// <summary>
	/// It makes the halo disappears.
	/// </summary>
	void FadeOut ();
}
}
