/*
 * Loads every texture named in the inspector list through the asset loader at Start and keeps
 * references to them in a list for this component's lifetime; names that load as null are logged
 * and skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using CoreEngine.BundleManager;

public class AssetPreload : MonoBehaviour 
{


	[SerializeField]
	private List<string> mAssetsToPreload = new List<string>();
	List<Texture> mPreloadedTextures = new List<Texture>();

	// ================================================================================================================
	// MONO BEHAVIOUR INTERFACE.

	private void Start()
	{
		LoadAssets();
	}


	private void LoadAssets()
	{
		for(int i =0; i < mAssetsToPreload.Count; i++)
		{
			Texture tTexture = AssetLoader.LoadAsset<Texture>(mAssetsToPreload[i]);
			
			if(tTexture != null)
			{
				mPreloadedTextures.Add(tTexture);
			}
			else
			{
				Debug.LogError("Texture : " + mAssetsToPreload[i] + " not found");
			}
		}
	}

}
