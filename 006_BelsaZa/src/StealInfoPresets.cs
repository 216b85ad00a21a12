/*
 * Declares the empty serializable preset type used by the steal-info minigame's preset collection.
 */
using System;
using Minigames.StealInfo;

[SwrveClass ("Minigame.StealInfo")]
public sealed class StealInfoPresets : MinigamePresets<StealInfoPresets.Preset>
{
	[Serializable]
	public class Preset : MinigamePreset
	{
	}
}
