// Stand-in for UnityEngine.Mesh (plain vertex/index arrays) and UIVertex.
using System;

namespace UnityEngine
{
	public sealed partial class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0], mNormals = new Vector3[0];
		Vector2[] mUv = new Vector2[0], mUv2 = new Vector2[0];
		Color[] mColors = new Color[0];
		int[] mTriangles = new int[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		public Vector2[] uv2 { get { return (Vector2[])mUv2.Clone(); } set { mUv2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = value != null ? (Color[])value.Clone() : new Color[0]; } }
		public Color32[] colors32
		{
			get { Color32[] r = new Color32[mColors.Length]; for (int i = 0; i < r.Length; i++) r[i] = mColors[i]; return r; }
			set { mColors = new Color[value != null ? value.Length : 0]; for (int i = 0; i < mColors.Length; i++) mColors[i] = value[i]; }
		}
		public int[] triangles
		{
			get { return (int[])mTriangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				foreach (int i in t) if (i < 0 || i >= mVertices.Length) throw new UnityException("Mesh.triangles is out of bounds.");
				mTriangles = (int[])t.Clone();
				RecalculateBounds();
			}
		}
		public int vertexCount { get { return mVertices.Length; } }
		public Bounds bounds { get; set; }

		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout)
		{
			mVertices = new Vector3[0]; mNormals = new Vector3[0]; mUv = new Vector2[0]; mUv2 = new Vector2[0]; mColors = new Color[0]; mTriangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(mVertices[0], Vector3.zero);
			foreach (Vector3 v in mVertices) b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[mVertices.Length];
			for (int i = 0; i + 2 < mTriangles.Length; i += 3)
			{
				int a = mTriangles[i], b = mTriangles[i + 1], c = mTriangles[i + 2];
				Vector3 f = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			mNormals = n;
		}
	}

	public partial struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
		public Vector4 tangent;

		public static UIVertex simpleVert
		{
			get
			{
				UIVertex v = new UIVertex();
				v.position = Vector3.zero;
				v.normal = Vector3.back;
				v.tangent = new Vector4(1f, 0f, 0f, -1f);
				v.color = new Color32(255, 255, 255, 255);
				v.uv0 = Vector2.zero;
				v.uv1 = Vector2.zero;
				return v;
			}
		}
	}
}
