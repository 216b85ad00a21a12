// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour, material, dirty flags and a vertex rebuild (OnFillVBO) after LateUpdate.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract partial class Graphic : UnityEngine.EventSystems.UIBehaviour
	{
		static Material sDefaultGraphicMaterial;
		[SerializeField] protected Material m_Material;
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Texture m_Texture;
		internal bool mVerticesDirty = true;
		internal readonly List<UIVertex> mVertices = new List<UIVertex>();

		protected Graphic() { Runtime.MarkGraphicDirty(this); }

		public static Material defaultGraphicMaterial { get { if (sDefaultGraphicMaterial == null) sDefaultGraphicMaterial = new Material(Shader.Find("UI/Default")); return sDefaultGraphicMaterial; } }
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
		public virtual Material materialForRendering { get { return material; } }
		public virtual void SetNativeSize() { }

		public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual Texture mainTexture { get { return m_Texture != null ? m_Texture : Texture2D.whiteTexture; } }
		/// <summary>
		/// This stub always returns -1, while Unity reports the canvas renderer's absolute depth,
		/// which is -1 only when the graphic is not drawn.
		/// </summary>
		public int depth { get { return -1; } }

		/// <summary>
		/// This is empty here, while Unity queues a layout rebuild. SetMaterialDirty below is empty
		/// as well, so the material setter only stores the value, where Unity queues a material
		/// rebuild.
		/// </summary>
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { mVerticesDirty = true; Runtime.MarkGraphicDirty(this); }
		public virtual void SetMaterialDirty() { }


		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
			Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
			UIVertex v = UIVertex.simpleVert;
			v.color = color;
			v.position = new Vector3(r.xMin, r.yMin); v.uv0 = new Vector2(0, 0); vbo.Add(v);
			v.position = new Vector3(r.xMin, r.yMax); v.uv0 = new Vector2(0, 1); vbo.Add(v);
			v.position = new Vector3(r.xMax, r.yMax); v.uv0 = new Vector2(1, 1); vbo.Add(v);
			v.position = new Vector3(r.xMax, r.yMin); v.uv0 = new Vector2(1, 0); vbo.Add(v);
		}

		protected virtual void OnPopulateMesh(Mesh m)
		{
			List<UIVertex> vbo = new List<UIVertex>();
			OnFillVBO(vbo);
			Vector3[] pos = new Vector3[vbo.Count];
			Color[] col = new Color[vbo.Count];
			for (int i = 0; i < vbo.Count; i++) { pos[i] = vbo[i].position; col[i] = vbo[i].color; }
			m.Clear();
			m.vertices = pos;
			m.colors = col;
		}

		protected virtual void UpdateGeometry()
		{
			mVertices.Clear();
			OnFillVBO(mVertices);
		}

		// Called by the frame loop after LateUpdate for graphics whose vertices are dirty (Unity's canvas rebuild).
		internal void RebuildNow()
		{
			if (!mVerticesDirty) return;
			mVerticesDirty = false;
			UpdateGeometry();
		}
	}

	public abstract partial class MaskableGraphic : Graphic
	{
	}
}
