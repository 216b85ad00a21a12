using System;

/// <summary>
/// One difficulty preset of a minigame family, an item of its MinigamePresets config; the uid's
/// last part names the difficulty.
/// </summary>
[Serializable]
public class MinigamePreset : SwrveClassItem
{
	/// <summary>
	/// Seconds per reward step of the minigame's top panel.
	/// </summary>
	[SwrveResource("StepLengthInSeconds")]
	public float mStepLengthInSeconds = 3f;
}
