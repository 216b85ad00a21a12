/*
 * Draws an outline around a sprite by placing copies of it, rendered with the contour material, in
 * a ring around the original, and one copy using the front material in front of them. The copies
 * live under one child container built lazily on first enable. Enabling or disabling this
 * component shows or hides that container.
 */
using UnityEngine;

public class ContourFX : MonoBehaviour {
    public SpriteRenderer mSourceRenderer;
	[SerializeField]private Material mContourMaterial;
	[SerializeField]private Material mFrontMaterial;
	[SerializeField] private float mRadius = 1;
	[SerializeField] private int mIterations = 8;
	[SerializeField] private float mZOffset = 0.1f;
    protected GameObject[] mWhiteRenderers;
	protected GameObject mFrontRenderer;
	private GameObject mContainer;

	public virtual void OnEnable()
	{
		if(mContainer == null)
			Setup();
		mContainer.SetActive(true);
	}

	public virtual void OnDisable()
	{
		if(mContainer == null)
			return;
		mContainer.SetActive(false);
	}

	protected virtual void Setup()
	{	
		if(mSourceRenderer == null)
			mSourceRenderer = GetComponent<Renderer>() as SpriteRenderer;
		mContourMaterial.mainTexture = mSourceRenderer.material.mainTexture;

		CreateContainer();
		CreateWhiteRenderers();
		CreateFrontRenderer();
	}
	
	private void CreateContainer()
	{
		mContainer = new GameObject();
		mContainer.transform.parent = transform;
		// Vector3.back moves the container toward the camera by mZOffset; the front renderer is
		// offset again inside it, so with 0.1 it sits at -0.2 in z relative to the source.
		mContainer.transform.localPosition = Vector3.back * mZOffset;
		mContainer.SetActive(false);
	}
	
	private void CreateWhiteRenderers()
	{
		mWhiteRenderers = new GameObject[mIterations];
		
		for(int i = 0; i < mIterations; i++)
		{
			// Angles are evenly spaced: with 8 iterations and radius 1 the copies sit every 45
			// degrees, at (1,0), (0.71,0.71), (0,1) and so on.
			float angle = i * 2 * Mathf.PI / mIterations;
			float sin = Mathf.Sin(angle);
			float cos = Mathf.Cos(angle);
		
			GameObject obj = new GameObject();
			obj.transform.parent = mContainer.transform;
			obj.transform.localPosition = new Vector3(mRadius * cos, mRadius * sin, 0f);
			SpriteRenderer rend = obj.AddComponent<SpriteRenderer>();
			rend.sprite = mSourceRenderer.sprite;
			rend.material = mContourMaterial;
			rend.sortingOrder = mSourceRenderer.sortingOrder;
			mWhiteRenderers[i] = obj;
		}
	}
	
	private void CreateFrontRenderer()
	{
		mFrontRenderer = new GameObject();
		mFrontRenderer.transform.parent = mContainer.transform;
		mFrontRenderer.transform.localPosition = Vector3.back * mZOffset;
		SpriteRenderer rend = mFrontRenderer.AddComponent<SpriteRenderer>();
		rend.sprite = mSourceRenderer.sprite;
		rend.material = mFrontMaterial;
		rend.sortingOrder = mSourceRenderer.sortingOrder;
	}
}
