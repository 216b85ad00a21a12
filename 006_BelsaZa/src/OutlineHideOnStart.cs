using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attach to a prefab to hide/reset its contents in preparation for gameplay:
/// the listed images get a fill amount of zero and the listed graphics become fully transparent.
/// </summary>
public class OutlineHideOnStart : MonoBehaviour
{
	[SerializeField]
	private Image[] mZeroFillAmount;

	[SerializeField]
	private Graphic[] mZeroAlpha;

	private void Start()
	{
		if (Application.isPlaying)
		{
			foreach (Image imageObject in mZeroFillAmount)
			{
				imageObject.fillAmount = 0f;
			}

			foreach (Graphic graphicObject in mZeroAlpha)
			{
				// The whole colour is replaced, not just alpha, so any authored tint is lost and a
				// later fade-in shows white.
				graphicObject.color = new Color(1f, 1f, 1f, 0f);
			}
		}
	}
}
