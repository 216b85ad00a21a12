/*
 * Holds a serialized parallax layer index, -1 by default, editable through LayerIndex.
 */
using UnityEngine;

public class CoverElement : MonoBehaviour, ParallaxElement {
	[SerializeField]
	private int layerIndex = -1;

	public int LayerIndex{
		get { return layerIndex; }
		set { layerIndex = value; }
	}
}
