using System;
using BelsaZa;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Summary of the score screen after a minigame.
/// </summary>
public interface IScoreScreen_MinigameModel : IDisposable, IGUIModel
{

	/// <summary>
	/// Gets or sets the name of the clue.
	/// </summary>
	/// <value>The name of the clue.</value>
	string ClueName { get; set; }

	/// <summary>
	/// Gets or sets the clue sprite.
	/// </summary>
	/// <value>The clue sprite.</value>
	Sprite ClueSprite { get; set; }

	/// <summary>
	/// Gets a value indicating whether this instance is black screen.
	/// </summary>
	/// <value><c>true</c> if this instance is black; otherwise, <c>false</c>.</value>
	bool IsBlack { get; }

	/// <summary>
	/// Gets a value indicating whether this instance is vignette screen.
	/// </summary>
	/// <value><c>true</c> if this instance is vignette; otherwise, <c>false</c>.</value>
	bool IsVignette { get; }

	/// <summary>
	/// Resumes the current game activities.
	/// </summary>
	void BackToCase();

	/// <summary>
	/// Gets the replacement title after ending the minigame controller.
	/// </summary>
	/// <value>The replacement title.</value>
	String ReplacementTitle { get; }
}
}
