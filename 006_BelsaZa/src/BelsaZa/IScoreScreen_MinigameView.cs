using System;
using BelsaZa;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
/// <summary>
/// Summary screen of a hidden object case.
/// </summary>
public interface IScoreScreen_MinigameView : IGUIView
{

	/// <summary>
	/// Gets or sets the name of the clue.
	/// </summary>
	/// <value>The name of the clue.</value>
	String ClueName { get; set; }

	/// <summary>
	/// Gets or sets the clue sprite.
	/// </summary>
	/// <value>The clue sprite.</value>
	Sprite ClueSprite { get; set; }

	/// <summary>
	/// Gets the clue energy dummy.
	/// </summary>
	/// <value>The clue energy dummy.</value>
	GameObject EnergyTextDummy { get; }

	/// <summary>
	/// Initializes with the specified variables.
	/// </summary>
	/// <param name="clueName">Clue name.</param>
	/// <param name="clueSprite">Clue sprite.</param>
	/// <param name="isBlack">Black screen flag.</param>
	void Initialize(String clueName, Sprite clueSprite, bool isBlack);
}
}
