/*
 * Exposes two Swrve-tunable switches, each stored as an int limited to 0..1 and read as a bool.
 */
using UnityEngine;

public sealed class GlobalMinigameConfig : SwrveConfig 
{
	[Range(0, 1), SerializeField, SwrveResource("PlayKnifeMinigame"), CoreEngine.ToolTip(new string[] { "0 = false, 1 = true" })]
	private int mPlayKnifeMinigame = 0;
	/// <summary>
	/// Only exactly 1 reads as true; any other value read from config is false.
	/// </summary>
	public bool PlayKnifeMinigame { get { return this.mPlayKnifeMinigame == 1;} }

	[Range(0, 1), SerializeField, SwrveResource("PlaySyringeMinigame"), CoreEngine.ToolTip(new string[] { "0 = false, 1 = true" })]
	private int mPlaySyringeMinigame = 0;
	public bool PlaySyringeMinigame { get { return this.mPlaySyringeMinigame == 1;} }
}
