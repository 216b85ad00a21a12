/*
 * Snapshots tagged scene objects into a sprite shown on a UI Image. Bake pulls every object
 * sharing this object's tag onto this object's layer and under the canvas container. It then
 * renders the camera once into a screen-sized temporary texture, copies the pixels into a new
 * Texture2D and assigns it to mImage. The camera stays disabled between bakes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class Baker : MonoBehaviour {
    [SerializeField]
    private Image mImage;

    [SerializeField]
    private Canvas mCanvasContainer;

    private Camera mBakingCamera;
    private Sprite mBakedSprite;

    public void Awake()
    {
        mBakingCamera = GetComponent<Camera>();
        // One bit per layer: on layer 8 the mask is 256, so the camera sees only that layer.
        mBakingCamera.cullingMask = 1 << this.gameObject.layer;
    }

    public void Start()
    {
        mBakingCamera.cullingMask = 1 << this.gameObject.layer;
        mBakingCamera.enabled = false;
    }

    public void OnEnable()
    {
        // Runs on every enable. In Unity OnEnable comes before Start, so the culling mask is
        // also set in Awake.
        Bake();
    }

    public void OnDestroy()
    {
        if(mImage != null && mImage.sprite != null)
        {
            if(mImage.sprite.texture != null)
            {
                Destroy(mImage.sprite.texture);
            }
            mImage.sprite = null;
        }
    }

    public void Bake()
    {
        RenderTexture temporaryRenderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height);

        GameObject[] gameObjectsToBake = GameObject.FindGameObjectsWithTag(this.gameObject.tag);
        foreach(GameObject gameObject in gameObjectsToBake)
        {
            // Objects already on this layer are neither relayered nor reparented.
            if (gameObject.layer == this.gameObject.layer)
            {
                continue;
            }

            gameObject.layer = this.gameObject.layer;
            gameObject.transform.SetParent(mCanvasContainer.gameObject.transform, true );
        }

        mBakingCamera.targetTexture = temporaryRenderTexture;
        mBakingCamera.enabled = true;
        mBakingCamera.Render();

        // ReadPixels reads from RenderTexture.active, so the bake target is made active and the
        // previous texture is restored afterwards.
        RenderTexture oldRenderTexture = RenderTexture.active;
        RenderTexture.active = temporaryRenderTexture;

        Texture2D bakedTexture2d = new Texture2D(temporaryRenderTexture.width, temporaryRenderTexture.height, TextureFormat.RGB24, false);

        bakedTexture2d.ReadPixels(new Rect(0, 0, temporaryRenderTexture.width, temporaryRenderTexture.height), 0, 0);
        bakedTexture2d.Apply();

        // Each bake replaces the sprite and destroys the sprite and texture of the previous bake.
        if(mBakedSprite != null)
        {
            Destroy(mBakedSprite.texture);
            Destroy(mBakedSprite);
        }
        mBakedSprite = bakedTexture2d.CreateSprite();
        mImage.sprite = mBakedSprite;

        RenderTexture.active = oldRenderTexture;

        // The texture is detached from the camera before it goes back to the temporary pool.
        mBakingCamera.targetTexture = null;
        RenderTexture.ReleaseTemporary(temporaryRenderTexture);
        mBakingCamera.enabled = false;
    }
}
