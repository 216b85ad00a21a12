/*
 * Scales the parent GUI image toward a zoom-derived target and renders the swap camera into a
 * texture. SetZoom records the start scale, target and time that Update interpolates between each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BulletTimeBoosterSwapStrategy : IBulletTimeBoosterStrategy
{
    private Vector2 mTargetSize;
    private Vector3 mLocalSize;

    private float mStartingTime = 0;
    private BulletTimeBoosterGUI mParent;
    public BulletTimeBoosterSwapStrategy(BulletTimeBoosterGUI parent)
    {
        mParent = parent;
    }

    public void SetZoom(float zoom)
    {
        Camera camera = HiddenObjectSceneController.HOCamera;
        // Zoom 2 at orthographic size 4 gives scale 0.5.
        float sizeUnit = zoom / camera.orthographicSize;
        mTargetSize = new Vector2(sizeUnit, sizeUnit);
        mLocalSize = mParent.Image.rectTransform.localScale;
        mStartingTime = Time.time;
    }

    public void Update()
    {
        // Vector3.Lerp clamps this fraction to 0..1, so the scale holds at the target after
        // ZoomTime.
        float timeElapsed = (Time.time - mStartingTime) / mParent.ZoomTime;
        mParent.Image.rectTransform.localScale = Vector3.Lerp(mLocalSize, mTargetSize, timeElapsed);
    }

    public Texture GetRenderTexture()
    {
        Camera cam = ExoticHOSwapController.SwapCamera;
        // Each call creates a new texture with no depth buffer.
        cam.targetTexture = new RenderTexture(1400, 768, 0, RenderTextureFormat.RGB565);
        cam.Render();
        cam.enabled = false;
        
        return cam.targetTexture;
    }

    public void DisableImage()
    {
    }
}
