/*
 * Draws an indexed triangle mesh as a UI graphic: Init flattens the triangles into a stored vertex
 * list, OnFillVBO hands that list to the UI on each rebuild, and marking the vertices dirty
 * recolors it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CoreEngine.UI
{
    public class UIMesh : MaskableGraphic
    {
        List<UIVertex> mVbo = new List<UIVertex>();

        public UIMesh() {}

        public void Init(List<Vector3> vertices, int[] indices)
        {
            mVbo.Capacity = indices.Length + 4;

            int i = 0;
            foreach (int ii in indices) 
            { 
                UIVertex v = UIVertex.simpleVert;
                v.color = color;
                Vector3 vv = vertices[ii];
                // Z is dropped, so only x and y reach the UI vertex.
                v.position = new Vector2(vv.x, vv.y);
                mVbo.Add(v);
                ++i;
                // Each completed triangle gets its third vertex added again, so indices 0,1,2
                // yield four vertices v0,v1,v2,v2.
                if (i % 3 == 0)
                {
                    mVbo.Add(v);
                }
            }
        }

        protected override void OnFillVBO(List<UIVertex> vbo)
        {
            vbo.Clear();
            vbo.AddRange(mVbo);
        }

        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();
            // Recoloring the stored list lets a color change reach vertices that Init built
            // earlier.
            UpdateColors();
        }

        void UpdateColors()
        {
            for (int i = 0; i < mVbo.Count; i++)
            {
                UIVertex v = mVbo[i];
                v.color = color;
                mVbo[i] = v;
            }
        }
    }
}
