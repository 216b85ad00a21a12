using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The presets of one minigame family, filled from the remote resources of its [SwrveClass] item
/// class, one preset per resource uid.
/// </summary>
public abstract class MinigamePresets<TPreset> : SwrveConfig where TPreset : MinigamePreset, new()
{
	[SerializeField]
	private List<TPreset> mPresets = new List<TPreset>();

	/// <summary>
	/// The preset with this uid; an unknown uid gets a new preset appended, for Init to fill.
	/// </summary>
	public override object GetInstance(string uid)
	{
		foreach (TPreset preset in mPresets)
		{
			if (preset.mUID == uid)
			{
				return preset;
			}
		}

		TPreset added = new TPreset();
		mPresets.Add(added);
		return added;
	}

	public override List<object> GetAllInstance()
	{
		return mPresets.ConvertAll<object>(preset => preset);
	}
}
