/*
 * Builds a UIMesh under a canvas from a 10 by 5 rectangle split into two triangles. After one
 * engine step it checks the vertex stream the graphic produced: the positions, the order and the
 * colour.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CoreEngine.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.CoreEngineUI
{
	[Collection("Engine")]
	public class UIMeshTests
	{
		public UIMeshTests()
		{
			TestEngine.Reset("UIMeshTests");
		}

		[Fact]
		public void InitFillsTheUIMeshWithOneQuadPerTriangle()
		{
			var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
			var meshObject = new GameObject("Mesh", typeof(RectTransform));
			// Passing false keeps the local placement, so the corner coordinates reach the mesh
			// unchanged.
			meshObject.transform.SetParent(canvas.transform, false);
			var mesh = meshObject.AddComponent<UIMesh>();
			mesh.color = Color.red;
			var corners = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 5, 0), new Vector3(0, 5, 0) };

			mesh.Init(corners, new[] { 0, 1, 2, 0, 2, 3 });
			EngineHost.Step();

			var vertices = EngineHost.GetGraphicVertices(mesh);
			// Each triangle gives its three corners and then repeats its last one. Indices 0,1,2
			// become 0,1,2,2 and indices 0,2,3 become 0,2,3,3, so six indices give eight vertices.
			var expected = new[] { 0, 1, 2, 2, 0, 2, 3, 3 };
			Assert.Equal(expected.Length, vertices.Count);
			for (var i = 0; i < expected.Length; i++)
			{
				Assert.Equal(corners[expected[i]].x, vertices[i].position.x);
				Assert.Equal(corners[expected[i]].y, vertices[i].position.y);
				// Vertex colours are stored as Color32, so red is converted before comparing.
				Assert.Equal((Color32)Color.red, vertices[i].color);
			}
		}
	}
}
