/*
 * Caches Unity layer indices and single-bit masks for the PhysicsLayer enum, looked up by member
 * name on first use.
 */
using UnityEngine;
	public class PhysicLayerHelper
	{
		private static int[] mLayerMaskIndexList;
		private static int[] mLayerMaskValueList = null;
		private static bool  mIsInitialied;

		public static int GetLayerIndex(PhysicsLayer layer)
		{
			if (!mIsInitialied)
			{
				InitializeLayers();
			}
			
			return mLayerMaskIndexList[(int)layer];
		}

		public static int GetLayerMask(params PhysicsLayer[] layers)
		{
			if (!mIsInitialied)
			{
				InitializeLayers();
			}
			
			// Needs at least one layer; masks are ORed, e.g. layers 8 and 9 give 256 | 512 = 768.
			int lLayerMask = mLayerMaskValueList[(int)layers[0]];
			
			for (int lCurrentLayerIndex = 1; lCurrentLayerIndex < layers.Length; lCurrentLayerIndex++)
			{
				lLayerMask = lLayerMask | mLayerMaskValueList[(int)layers[lCurrentLayerIndex]];
			}
			
			return lLayerMask;
		}
		
		public static void InitializeLayers()
		{
			// Only enum values 0 to 5 are mapped; NameToLayer returns -1 for a name that is not a
			// defined layer.
			mLayerMaskIndexList = new int[6];
			mLayerMaskValueList = new int[6];

			for (int lCurrentEnumIndex = 0; lCurrentEnumIndex < mLayerMaskValueList.Length; lCurrentEnumIndex++)
			{
				mLayerMaskValueList[lCurrentEnumIndex] = (1 << LayerMask.NameToLayer(((PhysicsLayer)lCurrentEnumIndex).ToString()));
				mLayerMaskIndexList[lCurrentEnumIndex] = LayerMask.NameToLayer(((PhysicsLayer)lCurrentEnumIndex).ToString());
			}

			mIsInitialied = true;
		}
	}
