using UnityEngine;

namespace UIFX
{
	/// <summary>
	/// Put on a sprite object, Init makes a copy of the sprite under mParentCanvas at the sprite's
	/// place (mSpriteGameObject) with an outline of it as a child (mHostGameObject, drawn with the
	/// given material). The copies come from GameObjectPool, so freeing mSpriteGameObject there
	/// makes it ready for the next outline.
	/// </summary>
	public class CreateMeshOutlineFromSprite : MonoBehaviour
	{
		private const string PoolName = "MeshOutlineFromSprite";
		private const int ReserveCount = 4;

		private static GameObject sTemplate;

		public GameObject mParentCanvas;
		public GameObject mSpriteGameObject;
		public GameObject mHostGameObject;

		/// <summary>
		/// Makes a few copies ahead, so the first outline does not cost a frame.
		/// </summary>
		public static void Reserve()
		{
			SetTemplate();
			GameObjectPool.Reserve(ReserveCount, PoolName, null);
		}

		public void Init(Material outlineMaterial)
		{
			SetTemplate();
			mSpriteGameObject = GameObjectPool.Get(PoolName);
			mSpriteGameObject.transform.SetParent(mParentCanvas != null ? mParentCanvas.transform : null, true);
			mSpriteGameObject.transform.position = transform.position;
			mSpriteGameObject.transform.rotation = transform.rotation;

			SpriteRenderer source = GetComponent<SpriteRenderer>();
			SpriteRenderer copy = mSpriteGameObject.GetComponent<SpriteRenderer>();
			copy.sprite = source != null ? source.sprite : null;

			mHostGameObject = mSpriteGameObject.transform.GetChild(0).gameObject;
			SpriteRenderer outline = mHostGameObject.GetComponent<SpriteRenderer>();
			outline.sprite = copy.sprite;
			outline.sharedMaterial = outlineMaterial;
		}

		private static void SetTemplate()
		{
			if (sTemplate == null)
			{
				sTemplate = new GameObject("MeshOutlineSprite");
				sTemplate.AddComponent<SpriteRenderer>();
				GameObject outline = new GameObject("Outline");
				outline.AddComponent<SpriteRenderer>();
				outline.transform.SetParent(sTemplate.transform, false);
				sTemplate.SetActive(false);
				Object.DontDestroyOnLoad(sTemplate);
			}
			GameObjectPool.SetPrefab(PoolName, sTemplate);
		}
	}
}
