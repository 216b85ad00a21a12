/*
 * Detects property changes on a UI Graphic itself and forces the matching rebuilds. Awake picks
 * snapshot and compare callbacks from the graphic's concrete type. OnEnable records the starting
 * color and the type-specific values. Each Update compares the current values against those
 * snapshots, refreshes them, and collects three flags that decide which dirty calls are made.
 * Awake must run before OnEnable, because the type-specific snapshot methods read the cast fields
 * it sets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0618

/// <summary>
/// Works around Unity UI graphics that do not rebuild after their properties change
/// (for example when negative scaling is used on a Graphic).
/// 
/// Known reports of the underlying issue:
/// https://forum.unity.com/threads/images-do-not-draw-if-the-image-area-is-small-enough-to-be-off-screen.422897/
/// https://forum.unity.com/threads/images-do-not-update-until-scene-refocus.415188/#post-2743077
/// https://forum.unity.com/threads/images-do-not-update-until-scene-refocus.415188/#post-2749172
/// 
/// We check for change on our own via update, and upon change explicitly call the dirty functions
/// so the graphic rebuilds and properly updates. Non-text graphics are disabled while their alpha is 0
/// and their previous enabled state is restored when they fade back in.
/// </summary>
[RequireComponent(typeof(Graphic))]
public class NinjaBugFix : MonoBehaviour
{
	/// <summary>
	/// Must be assigned in the inspector; if it is null, Awake removes this component.
	/// </summary>
	[SerializeField]
	private Graphic mGraphic;
	
	/// <summary>
	/// Starts as a no-op, so a graphic that is not an Image, RawImage or Text only gets color
	/// tracking.
	/// </summary>
	private Action mOnEnablePerType;

	private UpdatePerTypeDelegate mUpdatePerType;
	private Color mPrevColor;
	/// <summary>
	/// Saved when the alpha drops to zero and restored when it rises again, so a graphic that was
	/// already disabled stays disabled.
	/// </summary>
	private bool mPrevEnabled;

	private Image mAsImage;
	private Image.Type mPrevImageType;
	private bool mPrevImagePreserveAspect;
	private bool mPrevImageFillCenter;
	private Image.FillMethod mPrevImageFillMethod;
	private float mPrevImageFillAmount;
	private bool mPrevImageFillClockwise;
	private int mPrevImageFillOrigin;

	private RawImage mAsRawImage;
	private Texture mPrevRawImageTexture;
	private Rect mPrevRawImageUVRect;

	private Text mAsText;
	private string mPrevTextText;

	public NinjaBugFix()
	{
		mOnEnablePerType = () => { };
		mUpdatePerType = UpdatePerTypeStub;
	}

	public void Awake()
	{
		if (mGraphic == null)
		{
			// Removes only this component; the graphic itself is left unchanged.
			Destroy(this);
			return;
		}

		mPrevEnabled = mGraphic.enabled;
		mAsImage = mGraphic as Image;
		mAsRawImage = mGraphic as RawImage;
		mAsText = mGraphic as Text;
		if (mAsImage != null)
		{
			mOnEnablePerType = OnEnableImage;
			mUpdatePerType = UpdateImage;
		}

		if (mAsRawImage != null)
		{
			mOnEnablePerType = OnEnableRawImage;
			mUpdatePerType = UpdateRawImage;
		}

		if (mAsText != null)
		{
			mOnEnablePerType = OnEnableText;
			mUpdatePerType = UpdateText;
		}
	}

	public void OnEnable()
	{
		mPrevColor = mGraphic.color;
		mOnEnablePerType();
	}

	public void Update()
	{
		bool vertChanged = false;
		bool matChanged = false;
		bool layoutChanged = false;
		vertChanged |= !(mPrevColor == mGraphic.color);

		// For example, a previous alpha of 0.5 and a current alpha of 0 is a fade-out, and 0 then
		// 0.3 is a fade-in. While the alpha stays at 0, neither flag is set.
		bool colorFadeOut = mPrevColor.a != 0f && mGraphic.color.a == 0f;
		bool colorFadeIn = mPrevColor.a == 0f && mGraphic.color.a != 0f;

		// text graphics are never disabled here
		if (!(mGraphic is Text))
		{
			if (colorFadeOut)
			{
				mPrevEnabled = mGraphic.enabled;
				mGraphic.enabled = false;
			}
			else
			if (mGraphic.color.a == 0f)
			{
				// Re-applied on every frame while the alpha stays at 0, so anything that
				// re-enables the graphic in the meantime is undone.
				mGraphic.enabled = false;
			}
		}

		if (colorFadeIn)
		{
			// For a Text, mPrevEnabled still holds the value read in Awake.
			mGraphic.enabled = mPrevEnabled;
		}

		// Refreshed after the fade checks, so each fade flag fires on one frame only.
		mPrevColor = mGraphic.color;
		// The callback can only raise the flags through the refs; it never clears one.
		mUpdatePerType(ref vertChanged, ref matChanged, ref layoutChanged);

		if (vertChanged)
		{
			mGraphic.SetVerticesDirty();
		}

		if (matChanged)
		{
			mGraphic.SetMaterialDirty();
		}

		if (layoutChanged)
		{
			mGraphic.SetLayoutDirty();
		}
	}

	private void OnEnableImage()
	{
		mPrevImageType = mAsImage.type;
		mPrevImagePreserveAspect = mAsImage.preserveAspect;
		mPrevImageFillCenter = mAsImage.fillCenter;
		mPrevImageFillMethod = mAsImage.fillMethod;
		mPrevImageFillAmount = mAsImage.fillAmount;
		mPrevImageFillClockwise = mAsImage.fillClockwise;
		mPrevImageFillOrigin = mAsImage.fillOrigin;
	}

	private void OnEnableRawImage()
	{
		mPrevRawImageTexture = mAsRawImage.texture;
		mPrevRawImageUVRect = mAsRawImage.uvRect;
	}

	private void OnEnableText()
	{
		mPrevTextText = mAsText.text;
	}

	private void UpdateImage(ref bool vertChanged, ref bool matChanged, ref bool layoutChanged)
	{
		// Each property is compared and then re-snapshotted, so a change triggers one rebuild.
		// Float fill amounts are compared exactly, so any tiny change counts.
		vertChanged |= !(mPrevImageType == mAsImage.type);
		mPrevImageType = mAsImage.type;

		vertChanged |= !(mPrevImagePreserveAspect == mAsImage.preserveAspect);
		mPrevImagePreserveAspect = mAsImage.preserveAspect;

		vertChanged |= !(mPrevImageFillCenter == mAsImage.fillCenter);
		mPrevImageFillCenter = mAsImage.fillCenter;

		vertChanged |= !(mPrevImageFillMethod == mAsImage.fillMethod);
		mPrevImageFillMethod = mAsImage.fillMethod;

		vertChanged |= !(mPrevImageFillAmount == mAsImage.fillAmount);
		mPrevImageFillAmount = mAsImage.fillAmount;

		vertChanged |= !(mPrevImageFillClockwise == mAsImage.fillClockwise);
		mPrevImageFillClockwise = mAsImage.fillClockwise;

		vertChanged |= !(mPrevImageFillOrigin == mAsImage.fillOrigin);
		mPrevImageFillOrigin = mAsImage.fillOrigin;
	}
	
	private void UpdateRawImage(ref bool vertChanged, ref bool matChanged, ref bool layoutChanged)
	{
		if (mPrevRawImageTexture != mAsRawImage.texture)
		{
			// A new texture needs new vertices and a new material.
			vertChanged = true;
			matChanged = true;
			mPrevRawImageTexture = mAsRawImage.texture;
		}

		vertChanged |= !(mPrevRawImageUVRect == mAsRawImage.uvRect);
		mPrevRawImageUVRect = mAsRawImage.uvRect;
	}

	private void UpdateText(ref bool vertChanged, ref bool matChanged, ref bool layoutChanged)
	{
		if (mPrevTextText != mAsText.text)
		{
			vertChanged = true;
			// New text also marks the layout dirty, so layout that depends on the text's size is
			// recalculated.
			layoutChanged = true;
			mPrevTextText = mAsText.text;
		}
	}

	/// <summary>
	/// Used when Awake finds no matching type, or before Awake has run.
	/// </summary>
	private static void UpdatePerTypeStub(ref bool vertChanged, ref bool matChanged, ref bool layoutChanged)
	{
	}

	/// <summary>
	/// The ref parameters let each type's callback add to the caller's flags.
	/// </summary>
	private delegate void UpdatePerTypeDelegate(ref bool vertChanged, ref bool matChanged, ref bool layoutChanged);
}
