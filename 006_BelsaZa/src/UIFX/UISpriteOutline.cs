using UnityEngine;

namespace UIFX
{
	/// <summary>
	/// Outlines a UI sprite with m_Iterations copies on a ring of m_Radius pixels, tinted m_Color;
	/// a radius of 0 shows no outline. Nothing is drawn here.
	/// </summary>
	public class UISpriteOutline : MonoBehaviour
	{
		public Color m_Color = Color.white;
		public int m_Iterations = 8;
		public float m_Radius = 1f;
	}
}
