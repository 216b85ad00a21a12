/*
 * Adds a flash animation to the contour effect and writes mColor and mScroll into every contour
 * renderer's material each frame.
 */
using UnityEngine;

public class ContourFXWithFlash : ContourFX {
	[SerializeField]private AnimationClip mFlashAnimation;

	[Range(0, 1)]public float mScroll;
	private Animation mAnimationPlayer;
    public Color mColor = new Color(1, 1, 1, 1);
	
	protected override void Setup()
	{
		base.Setup();
		
		if(GetComponent<Animation>() == null)
		{
			gameObject.AddComponent<Animation>();
		}
		mAnimationPlayer = GetComponent<Animation>();
		mAnimationPlayer.AddClip(mFlashAnimation, mFlashAnimation.name);
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		// Rewinding and sampling before Play applies the clip's first frame at once, and calling
		// Update writes the values before the next rendered frame.
		mAnimationPlayer[mFlashAnimation.name].time = 0f;
		mAnimationPlayer.Sample();
		mAnimationPlayer.Play(mFlashAnimation.name);
		Update();		
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		mAnimationPlayer.Stop(mFlashAnimation.name);
		// mScroll is left at 1 after disabling; Update clamps it into 0..1 before passing it as
		// _Scroll.
		mScroll = 1f;
	}
	
	public void Update()
	{
		mFrontRenderer.GetComponent<Renderer>().material.color = mColor;
		mFrontRenderer.GetComponent<Renderer>().material.SetFloat("_Scroll", Mathf.Clamp01(mScroll));
		
		for(int i = 0; i < mWhiteRenderers.Length; i++)
		{
            Renderer rend = mWhiteRenderers[i].GetComponent<Renderer>();
            
            rend.material.color = mColor;
            rend.material.SetFloat("_Scroll", Mathf.Clamp01(mScroll));
		}
		
	}
}
