using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// This class is for a box, he representate the items to found.
/// we call it inside the Flash Animator script.
/// </summary>
public class HoWordBox : MonoBehaviour
{
	/// <summary>
	/// Boolean to permit anim when the item is found 
	/// = true, anim else, not anim anim
	/// </summary>
	public bool mAnimate;

	private const string NoMoreObjectAnimation = "Items_Found_apparition_simple_end";
	private const string StillMoreObjectAnimation = "Items_Found_apparition_simple";

	[SerializeField]
	private Text mWordLabel;
	

	[SerializeField] 
	private UIFX.ButtonFlashPlayer mFlash;

	private Sprite mObjectSprite;

	private bool mIsPreviewPending = false;
	private bool mClosePreview = false;
	private bool mHasPreviewShowing = false;


	private float ButtonHalfHeight
	{
		get
		{
			return gameObject.GetComponent<RectTransform>().sizeDelta.y * 0.5f;
		}
	}

	public bool HasPreviewShowing {
		get {
			return mHasPreviewShowing;
		}
	}

	/// <summary>
	/// This getter and setter is for some situation
	/// in first game we need to know the police size for the table.
	/// in second game we need to correct the size, because we change the police
	/// </summary>
	public int FontSize
	{
		get
		{
			return mWordLabel.fontSize;
		}

		set
		{
			mWordLabel.fontSize = value;
		}
	}

	public RectTransform LabelRectTransform
	{
		get
		{
			return mWordLabel.GetComponent<RectTransform>();
		}
	}

    /// <summary>
    ///  object which contain the Item name
    /// </summary>
	public string Text
	{
		get
		{
			if(mWordLabel != null)
				return mWordLabel.text;

			return string.Empty;
		}

		set
		{		
			if(mWordLabel != null)
			{
				if(mAnimate)
				{
					// check if the boolean is true, if yes play the good Anim
                    if (GetComponent<Animation>().isPlaying)
                    {
						// Toggling the component and sampling the clip at its end jumps a running
						// animation to its final pose before the next clip starts.
						GetComponent<Animation>().enabled = false;
						GetComponent<Animation>().enabled = true;
						GetComponent<Animation>().Stop();
						GetComponent<Animation>().clip.SampleAnimation(gameObject, GetComponent<Animation>().clip.length);
                    }

					// An empty or null name means no object is left to show in this box, so the
					// ending clip plays instead of the normal one.
					if(string.IsNullOrEmpty(value))
					{
						GetComponent<Animation>().Play(NoMoreObjectAnimation);
					}
					else
					{
                        GetComponent<Animation>().Play(StillMoreObjectAnimation);
                    }
				}

                // The label is updated even when mAnimate is false; only the animation is skipped.
                mWordLabel.text = value;
			}
		}
	}

	/// <summary>
	/// initialisation of touch system listener
	/// actually, touch is for pc, ipad, android, 
	/// mobile everything.
	/// </summary>
	/// <value><c>true</c> if istouch enabled; otherwise, <c>false</c>.</value>
	private bool IstouchEnabled
	{
		get
		{
			// Always true, so only pointer down and up drive the preview; the enter and exit
			// handlers do nothing.
			return true;
		}
	}

    /// <summary>
    /// permit to set the sprit for the box manager for item found
    /// </summary>
    /// <param name="sprite">Sprite.</param>
	public void SetSprite(Sprite sprite)
	{
		mObjectSprite = sprite;
	}

    /// <summary>
    /// Permit to call this function from an item role script
    /// </summary>
	public void PlayFlash()
	{
		if (mFlash != null)
		{
			// Disabling then enabling restarts the flash player, even when it is already running.
			mFlash.enabled = false;
			mFlash.enabled = true;
		}	
	}

    /// <summary>
    /// Disable script to stop anim, and permite the reload for script atcive restart
    /// </summary>
	void OnDisable()
	{
		if(mFlash != null)
		{
			mFlash.enabled = false;
		}

        // Leaves the box in the last frame of its clip when disabled, so it does not reappear
        // mid-animation.
        GetComponent<Animation>().clip.SampleAnimation(gameObject, GetComponent<Animation>().clip.length);

        if(mHasPreviewShowing)
			HidePreview();

		// Cleared so a press made before disabling does not open a preview once the box is enabled
		// again.
		mIsPreviewPending = false;		
	}

	/// <summary>
	/// Suppeesion of the sprite manage inside the item box
	/// </summary>
	public void OnDestroy()
	{
		SetSprite(null);
	}	

	/// <summary>
	/// On update, verifie the preview anotions here.
	/// </summary>
	void Update()
	{
		// The preview waits here while the scene locks previews or the flow tool is active, and
		// opens on the first frame both are off.
		if(mIsPreviewPending && !HiddenObjectSceneController.IsPreviewLocked && !NavigationController.IsFlowTool)
		{
			ShowPreview();
			mIsPreviewPending = false;			
		}
	}

	/// <summary>
	/// Show the preview if the touch is not enable.
	/// </summary>
	public void OnPointerEnter()
	{
		if(!IstouchEnabled)
		{
			mIsPreviewPending = true; 
		}
	}

	public void OnPointerExit()
	{
		if(!IstouchEnabled)
		{
			mIsPreviewPending = false;
			HidePreview();
		}
	}

	public void OnPointerDown()
	{
		if(IstouchEnabled)
		{
			mIsPreviewPending = true;
		}
	}

	public void OnPointerUp()
	{
		if(IstouchEnabled)
		{
			mIsPreviewPending = false;
			HidePreview();
		}
	}

	public void OnPreviewFinishLaunch()
	{
		// If the pointer was released while the preview was still opening, it is closed as soon as
		// the opening finishes.
		if(mClosePreview)
		{
			HidePreview();
		}
	}

	public void OnPreviewClose()
	{
		mClosePreview = false;
	}

    /// <summary>
    /// the position for the touch preview
    /// </summary>
	void ShowPreview()
	{
		mClosePreview = false;
		mHasPreviewShowing = true;
		Vector3 pos = transform.position;
		// Raises the anchor by half the box height, so the preview sits at the top edge of the
		// box.
		pos.y += ButtonHalfHeight;
		HiddenObjectSceneController.ShowObjectPreview(pos, mObjectSprite,OnPreviewFinishLaunch,OnPreviewClose);
	}

    /// <summary>
    /// hide the object preview
    /// </summary>
	public void HidePreview()
	{
		// Set first so a preview that is still opening closes itself in OnPreviewFinishLaunch.
		mClosePreview = true;
		mHasPreviewShowing = false;
		HiddenObjectSceneController.HideObjectPreview();	
	}

    /// <summary>
    /// copy the setting of an item box desired
    /// </summary>
    /// <param name="target">Target.</param>
	public void CopyTargetSettings(HoWordBox target)
	{
		RectTransform thisRectTransform = gameObject.GetComponent<RectTransform>();
		RectTransform targetRectTransform = target.GetComponent<RectTransform>();
		
		// False keeps the local values, so the world position, scale and rotation are copied just
		// after.
		thisRectTransform.SetParent(targetRectTransform.parent, false);
		thisRectTransform.position = targetRectTransform.position;
		thisRectTransform.localScale = targetRectTransform.localScale;
		thisRectTransform.rotation = targetRectTransform.rotation;
		thisRectTransform.sizeDelta = targetRectTransform.sizeDelta;
		LabelRectTransform.sizeDelta = target.LabelRectTransform.sizeDelta;
		FontSize = target.FontSize;
	}
}
