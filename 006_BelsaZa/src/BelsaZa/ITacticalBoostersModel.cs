using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Tactical boosters presentation model.
/// </summary>
public interface ITacticalBoostersModel : IDisposable, IGUIModel
{

	/// <summary>
	/// Gets The HO Scene View.
	/// </summary>
	/// <value>The Ho_SceneView reference</value>
	IHo_SceneView HoView { get; }

	/// <summary>
	/// Gets tactical booster info.
	/// </summary>
	/// <returns>The Tactical booster data.</returns>
	EconomyConfig.TacticalBoosterData[] GetTacticalBoosterData();
}
}
