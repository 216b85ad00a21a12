// Stand-in for UnityEngine.Mesh (plain vertex/index arrays) and UIVertex.
using System;

namespace UnityEngine
{
	public sealed partial class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		Color[] mColors = new Color[0];
		int[] mTriangles = new int[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = value != null ? (Color[])value.Clone() : new Color[0]; } }
		public int[] triangles
		{
			get { return (int[])mTriangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				// Only indices are checked; a count not divisible by three is accepted, which
				// Unity rejects.
				foreach (int i in t) if (i < 0 || i >= mVertices.Length) throw new UnityException("Mesh.triangles is out of bounds.");
				mTriangles = (int[])t.Clone();
				RecalculateBounds();
			}
		}
		public Bounds bounds { get; set; }

		public void Clear() { Clear(true); }
		/// <summary>
		/// The flag is ignored; Unity uses it to keep the vertex layout.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			mVertices = new Vector3[0]; mColors = new Color[0]; mTriangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(mVertices[0], Vector3.zero);
			foreach (Vector3 v in mVertices) b.Encapsulate(v);
			bounds = b;
		}

	}

	public partial struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;

		public static UIVertex simpleVert
		{
			get
			{
				UIVertex v = new UIVertex();
				v.position = Vector3.zero;
				v.normal = Vector3.back;
				v.color = new Color32(255, 255, 255, 255);
				v.uv0 = Vector2.zero;
				return v;
			}
		}
	}
}
