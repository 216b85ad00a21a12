// Stand-in for UnityEngine's Canvas, CanvasGroup, CanvasRenderer, ICanvasRaycastFilter and RectTransformUtility (nothing is drawn; values are kept).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	// Sorting layer names and ids: "Default" is 0, other names get ids in the order they are first named.
	internal static class SortingLayers
	{
		static readonly List<string> sNames = new List<string> { "Default" };
		internal static int NameToID(string name)
		{
			lock (sNames)
			{
				if (string.IsNullOrEmpty(name)) return 0;
				int i = sNames.IndexOf(name);
				if (i < 0) { sNames.Add(name); i = sNames.Count - 1; }
				return i;
			}
		}
		internal static string IDToName(int id) { lock (sNames) return id >= 0 && id < sNames.Count ? sNames[id] : ""; }
	}

	public sealed partial class Canvas : Behaviour
	{
		int mSortingLayerID;
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get { return mSortingLayerID; } set { mSortingLayerID = value; } }
		public string sortingLayerName { get { return SortingLayers.IDToName(mSortingLayerID); } set { mSortingLayerID = SortingLayers.NameToID(value); } }

		public bool isRootCanvas
		{
			get
			{
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					if (t.GetComponent<Canvas>() != null) return false;
				}
				return true;
			}
		}
	}

	public sealed partial class CanvasGroup : Component
	{
		float mAlpha = 1f;
		public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed partial class CanvasRenderer : Component { }

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed partial class RectTransformUtility
	{
		// A screen point on a screen-space overlay canvas (no camera) is a world point; otherwise the
		// camera maps it to the world, and the rect's transform maps that into its local plane.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			if (cam != null) world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}
	}
}
