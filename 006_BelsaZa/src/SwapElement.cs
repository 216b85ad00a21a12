/*
 * A UI tile that shows a rectangle of the render target of HiddenObjectSceneController.HOCamera,
 * and tracks a home position and a last settled position. Callers set the home, report moves
 * through UpdatePosition, and can snap the tile back with ResetPosition. A tile can be dragged
 * only while it is out of place and not moving.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UIFX;

public class SwapElement : MonoBehaviour 
{
	#region Designer
	[SerializeField]	private RawImage			mImage;
	[SerializeField]	private Image				mBorder;
	[SerializeField]	private Sprite				mBorderSprite;
	[SerializeField]	private RectTransform		mImageRect;
	[SerializeField]	private RectTransform		mBorderRect;
	
	[SerializeField]	private ButtonFlashPlayer 					mFlashEffect;
	[SerializeField]	private Image 								mImageForFlash;
	[SerializeField]	private Sprite 								mSpriteForFlash;
	[SerializeField]	private Material 								mSelectedMaterial;
	[SerializeField]	private Material 								mNoSelectedMaterial;

	#endregion

	public bool					mMisplaced = false;

	public int					id;

	#region Properties
	private Vector3				mInitialPosition = Vector3.zero;
	public Vector3 				MInitialPosition
	{
		get
		{
			return mInitialPosition;
		}
	}
	
	private Vector3				mLastPosition = Vector3.zero;

	private bool				mIsMoving = false;
	public bool					IsMoving
	{
		get
		{
			return mIsMoving;
		}
		set
		{
			mIsMoving = value;
		}
	}

	public bool					IsDraggable
	{
		get
		{
			return !mIsMoving && mMisplaced;
		}
	}
	#endregion


	// Use this for initialization
	void Start () 
	{
		// Zero offsets stretch the flash image to fill its parent rect.
		mImageForFlash.sprite = mSpriteForFlash;
		mImageForFlash.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		mImageForFlash.GetComponent<RectTransform>().offsetMin = Vector2.zero;
	}

	public void ResetPosition()
	{
		// Returns to the last position recorded by UpdatePosition or SetInitialPosition.
		transform.localPosition = new Vector3(mLastPosition.x, mLastPosition.y, mLastPosition.z);
	}

	public void UpdatePosition(Vector3 position)
	{
		// Reaching the home spot clears the misplaced flag and hides the border. Leaving it does
		// not set them, so callers must set mMisplaced.
		if (mInitialPosition == position)
		{
			mMisplaced = false;
			ToggleBorder(false);
		}
		mLastPosition = new Vector3(position.x, position.y, position.z);
	}

	public Vector3 GetLastPosition()
	{
		return mLastPosition;
	}

	public void SetInitialPosition(Vector3 position)
	{
		mInitialPosition = new Vector3(position.x, position.y, position.z);
		mLastPosition = new Vector3(position.x, position.y, position.z);
	}

	public Vector2 GetSize()
	{
		return mImageRect.sizeDelta;
	}

	public void Resize(float val)
	{
		mImageRect.sizeDelta = new Vector2(val, val);
		mBorderRect.sizeDelta = new Vector2(val, val);
		(mImageForFlash.transform as RectTransform).sizeDelta = new Vector2(val, val);
	}

	public void SetUV(float x, float y, float w, float h)
	{
		// Values are normalized UVs: (0.5, 0, 0.5, 0.5) shows the lower-right quarter of the
		// texture.
		mImage.texture = HiddenObjectSceneController.HOCamera.targetTexture;
		mImage.uvRect = new Rect(x,y,w,h);
	}

	public void ToggleBorder(bool val)
	{
		mBorder.enabled = val;
	}

	public void PlayFlashEffect()
	{
		mFlashEffect.enabled = true;
		MasterAudio.PlaySound("Swap_Minigame_Sucess");
	}

	public void Selected(bool val)
	{
		if (val)
		{
			mImage.material = mSelectedMaterial;
		}
		else
		{
			mImage.material = mNoSelectedMaterial;
		}
	}
}
