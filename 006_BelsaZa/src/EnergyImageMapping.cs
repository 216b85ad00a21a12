/*
 * Maps energy pack types to the sprites configured for them. GetProperEnergyPackType turns a pack
 * name into its enum value. GetConsommableImage picks the image name for that value, lowercases it
 * and asks the inherited GetImage for the sprite. Unknown or unmatched input falls back to the
 * small pack in both steps.
 */
using System;
using UnityEngine;

public sealed class EnergyImageMapping : ImageMapping {

	[SwrveResource("SmallEnergyImageName")][SerializeField]
	private string mSmallEnergyImageName = string.Empty;
	[SwrveResource("MediumEnergyImageName")][SerializeField]
	private string mMediumEnergyImageName = string.Empty;
	[SwrveResource("LargeEnergyImageName")][SerializeField]
	private string mLargeEnergyImageName = string.Empty;
	
	/// <summary>
	/// Any enum value without its own case, such as None, falls back to the small image name.
	/// </summary>
	private string GetProperEnergyImageName(EconomyConfig.EnergyPackType energyPack){
		switch(energyPack){
		case EconomyConfig.EnergyPackType.Small:
			return mSmallEnergyImageName.ToLower();
		case EconomyConfig.EnergyPackType.Medium:
			return mMediumEnergyImageName.ToLower();
		case EconomyConfig.EnergyPackType.Large:
			return mLargeEnergyImageName.ToLower();
		default:
			return mSmallEnergyImageName.ToLower();
		}
	}

	public EconomyConfig.EnergyPackType GetProperEnergyPackType(string energyPackName){
		EconomyConfig.EnergyPackType type = EconomyConfig.EnergyPackType.None;
		// Matching ignores case, so "large" and "LARGE" both give Large.
		foreach (EconomyConfig.EnergyPackType value in Enum.GetValues(typeof(EconomyConfig.EnergyPackType)))
		{
			if(string.Equals(energyPackName,value.ToString(),StringComparison.InvariantCultureIgnoreCase)){
				type = value;
				break;
			}
		}
		// This branch is reached for an unmatched name and also for the name "None", which matches
		// None. Both log an error and return Small.
		if (type == EconomyConfig.EnergyPackType.None){
			//The given energy pack type doesn't exist..
			Debug.LogError("[FacebookConnect] The given consommable type name cannot be found : "+energyPackName);
			type = EconomyConfig.EnergyPackType.Small;
		}
		return type;
	}

	public Sprite GetConsommableImage(EconomyConfig.EnergyPackType energyPack) {
		return GetImage(GetProperEnergyImageName(energyPack));
	}
}
