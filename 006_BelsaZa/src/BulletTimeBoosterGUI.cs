using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the start of the bullet time: a still of the scene zooms in over ZoomTime, then the
/// sequence ends.
/// </summary>
public class BulletTimeBoosterGUI : MonoBehaviour
{
	[SerializeField]
	private RawImage mImage;

	[SerializeField]
	private float mZoomTime = 1f;

	[SerializeField]
	private float mZoom = 2f;

	public RawImage Image { get { return mImage; } }

	public float ZoomTime { get { return mZoomTime; } }

	public void BulletTimeSequence(Action onEnd)
	{
		StartCoroutine(Sequence(onEnd));
	}

	private IEnumerator Sequence(Action onEnd)
	{
		IBulletTimeBoosterStrategy strategy = new BulletTimeBoosterSwapStrategy(this);
		mImage.texture = strategy.GetRenderTexture();
		mImage.enabled = true;
		strategy.SetZoom(mZoom);
		for (float elapsed = 0f; elapsed <= mZoomTime; elapsed += Time.deltaTime)
		{
			strategy.Update();
			yield return null;
		}
		strategy.Update();
		strategy.DisableImage();
		mImage.enabled = false;
		onEnd();
	}
}
