/*
 * Holds a config text asset and element textures, both set in the inspector.
 */
using Fenranix;
using CoreEngine.BundleManager;
using StealInfoGame;
using UnityEngine;

namespace Minigames.StealInfo
{
	public class Location : MonoBehaviour
	{
		public TextAsset mConfig = null;
		public Texture2D[] mElements = new Texture2D[0];
	}
}
