using UnityEngine;

/// <summary>
/// Bullet-time booster strategy exposing zoom, an Update step, a render texture and a way to
/// disable its image.
/// </summary>
public interface IBulletTimeBoosterStrategy
{
	void SetZoom(float zoom);

	void Update();

	Texture GetRenderTexture();

	void DisableImage();
}
