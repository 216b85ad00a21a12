using System;
using BelsaZa;
using SaveData;
using UnityEngine;

namespace BelsaZa
{
/// <summary>
/// Tournament Result Presentation Model Interface.
/// </summary>
public interface ITournamentResultModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Gets the tournament data.
	/// </summary>
	/// <value>The tournament data.</value>
	TournamentData TournamentData { get; }

	/// <summary>
	/// Gets the name of the tournament.
	/// </summary>
	/// <value>The name of the tournament.</value>
	string TournamentName { get; }

	/// <summary>
	/// Gets the position in world coordinates where a ResourceType is located in the GUI.
	/// </summary>
	/// <returns>The resource position.</returns>
	/// <param name="resourceType">Resource type.</param>
	Vector3 GetResourcePosition(ResourceType resourceType);

	/// <summary>
	/// Gets the market button position in world coordinates.
	/// </summary>
	/// <returns>The market position.</returns>
	Vector3 GetMarketPosition();

	/// <summary>
	/// Gets the reference to the Worldmap
	/// </summary>
	WorldMapController Controller { get; }

}
}
