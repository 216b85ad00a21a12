/*
 * Keeps a particle renderer drawn just above a UI canvas by copying the canvas sorting layer and
 * setting its order to the canvas order plus an offset. Start resolves the canvas and renderer
 * once. Update retries that while no canvas is set, and reapplies the sorting every frame so later
 * canvas changes are followed.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystemRenderer))]
public class CanvasParticleSortingConfigurator : MonoBehaviour
{
    [SerializeField]
    private Canvas mCanvasReference;

    [SerializeField]
    private int mSortingOffset = 1;

    private ParticleSystemRenderer mRenderer;

    public void Start()
    {

        Configure();
        RefreshOrder();

    }

    void Configure()
    {
        if(mCanvasReference == null)
        {
            FetchBestCanvas();
            if (mCanvasReference != null)
            {
                mRenderer = GetComponent<ParticleSystemRenderer>();
            }
        }

        if (mRenderer == null)
        {
            mRenderer = GetComponent<ParticleSystemRenderer>();
        }
    }

    void RefreshOrder()
    {
        if(mCanvasReference != null)
        {
            if (mRenderer.sortingLayerID != mCanvasReference.sortingLayerID)
            {
                mRenderer.sortingLayerID = mCanvasReference.sortingLayerID;
            }
            if (mRenderer.sortingOrder != mCanvasReference.sortingOrder)
            {
                // Example: canvas order 5 with offset 1 gives the particles order 6.
                mRenderer.sortingOrder = mCanvasReference.sortingOrder + mSortingOffset;
            }
        }
    }

// Why we need this? in case the "real" canvas is parent of this object
   void FetchBestCanvas()
   {
       // search from seld to top parent
       for(var t = transform; t != null; t = t.parent)
       {
           var canvasReference = t.GetComponent<Canvas>();
           // Only a canvas that sorts on its own (override or root) qualifies, so nested canvases
           // without override are skipped and the search continues upward.
           if (canvasReference != null && (canvasReference.overrideSorting || canvasReference.isRootCanvas))
           {
               mCanvasReference = canvasReference;
               break;
           }
       }
   }

    public void Update()
    {
        if(mCanvasReference == null)
        {
            // Retries the parent search each frame until a canvas is found.
            Configure();
        }

        RefreshOrder();
    }
}
