// Stand-in for UnityEngine.Mesh.SetIndices: a submesh's index list in a topology; the one submesh kept here takes triangles as they are and quads split into two triangles each.
namespace UnityEngine
{
	public sealed partial class Mesh
	{
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (topology == MeshTopology.Quads)
			{
				int[] t = new int[indices.Length / 4 * 6];
				for (int q = 0; q < indices.Length / 4; q++)
				{
					int[] quad = { indices[q * 4], indices[q * 4 + 1], indices[q * 4 + 2], indices[q * 4 + 3] };
					t[q * 6] = quad[0]; t[q * 6 + 1] = quad[1]; t[q * 6 + 2] = quad[2];
					t[q * 6 + 3] = quad[0]; t[q * 6 + 4] = quad[2]; t[q * 6 + 5] = quad[3];
				}
				triangles = t;
			}
			else if (topology == MeshTopology.Triangles)
			{
				triangles = indices;
			}
			else
			{
				mTriangles = new int[0];
			}
		}
	}
}
