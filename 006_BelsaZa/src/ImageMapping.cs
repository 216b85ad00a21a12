/*
 * Maps case-insensitive image names to sprites and their effect placement values, taken from an
 * inspector-set list that SelfInit indexes into a dictionary; lookups log an error and return null
 * on a miss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ImageMapping : SwrveConfig
{
	[Serializable]
	public class ImageMap
	{
		public string imageName;
		public Sprite sprite;
		public float fxPosX;
		public float fxPosY;
		public float fxScaleX;
		public float fxScaleY;
		public float godRayScaleX;
		public float godRayScaleY;
	}

	[SerializeField]
	protected List<ImageMap> mImageMapping = new List<ImageMap>();

	private Dictionary<string, ImageMap> mSpriteMapping = new Dictionary<string, ImageMap>();

	public override void SelfInit()
	{
		base.SelfInit();
		MapImages();
	}

	/// <summary>
	/// Keys are lower-cased, later entries with the same name overwrite earlier ones, and entries
	/// missing a name or sprite are skipped. Only this method fills the dictionary, so lookups miss
	/// until SelfInit runs.
	/// </summary>
	private void MapImages()
	{
		foreach(ImageMapping.ImageMap i in mImageMapping)
		{
			if(i.imageName != null && i.sprite != null)
			{
				mSpriteMapping[i.imageName.ToLower()] = i;
				// Debug builds log packed sprites, since these sprites must not come from an
				// atlas.
				if(Debug.isDebugBuild && i.sprite.packed)
				{
					Debug.LogError("Sprites configured via Swrve MUST NOT be in an atlas", i.sprite);
				}
			}
		}
	}

	/// <summary>
	/// Gets the sprite corresponding to the name.
	/// </summary>
	/// <returns>The mapped sprite, or null if none is found.</returns>
	/// <param name="spriteName">The sprite name, case-insensitive.</param>
	public Sprite GetImage(string spriteName)
	{
		string spriteNameLower = spriteName.ToLower();
		if(mSpriteMapping.ContainsKey(spriteNameLower))
		{
			return mSpriteMapping[spriteNameLower].sprite;
		}
		else
		{
			Debug.LogError(string.Format("Sprite for ({0}) cannot be found", spriteNameLower));
			return null;
		}
	}

	/// <summary>
	/// Same lookup as GetImage, but returns the whole entry with its effect offsets and scales.
	/// </summary>
	public ImageMap GetImageMapping(string spriteName)
	{
		string spriteNameLower = spriteName.ToLower();
		if(mSpriteMapping.ContainsKey(spriteNameLower))
		{
			return mSpriteMapping[spriteNameLower];
		}
		else
		{
			Debug.LogError(string.Format("Sprite for ({0}) cannot be found", spriteNameLower));
			return null;
		}
	}
}
