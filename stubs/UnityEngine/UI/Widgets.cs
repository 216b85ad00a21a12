// Stand-in for the UnityEngine.UI components: widgets keep their values and fire their events; nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Serializable]
	public partial class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}

namespace UnityEngine.UI
{
	public partial class Image : MaskableGraphic, ICanvasRaycastFilter
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

		float mFillAmount = 1f;
		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public bool preserveAspect { get; set; }
		public bool fillCenter { get; set; } = true;
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
		public bool fillClockwise { get; set; } = true;
		public int fillOrigin { get; set; }

		/// <summary>
		/// With no sprite this gives null, while Unity falls back to the material's main texture or
		/// a white texture.
		/// </summary>
		public override Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }

		public override void SetNativeSize()
		{
			if (sprite == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}

		public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) { return true; }
	}

	public partial class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		/// <summary>
		/// A missing texture gives null here, while Unity falls back to the material's main texture
		/// or a white texture.
		/// </summary>
		public override Texture mainTexture { get { return texture; } }

		public override void SetNativeSize()
		{
			if (texture == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(texture.width * uvRect.width), Mathf.RoundToInt(texture.height * uvRect.height));
		}
	}

	public partial class Text : MaskableGraphic
	{
		string mText = "";
		public string text
		{
			get { return mText; }
			set { mText = value ?? ""; }
		}
		public bool supportRichText { get; set; } = true;
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public int fontSize { get; set; } = 14;
		public float lineSpacing { get; set; } = 1f;
		public HorizontalWrapMode horizontalOverflow { get; set; }

		/// <summary>
		/// Only the extents, font size, line spacing, rich text and horizontal overflow are filled
		/// in here. Unity also sets the font, colour, alignment, pivot, scale and the other fields.
		/// </summary>
		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			TextGenerationSettings s = new TextGenerationSettings();
			s.generationExtents = extents;
			s.fontSize = fontSize;
			s.lineSpacing = lineSpacing;
			s.richText = supportRichText;
			s.horizontalOverflow = horizontalOverflow;
			return s;
		}
	}

	public partial class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public bool interactable { get; set; } = true;
		public Animator animator { get { return GetComponent<Animator>(); } }

		// Interactable unless a canvas group above says otherwise (up to one that ignores its parent groups).
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable) return false;
				if (g != null && g.ignoreParentGroups) break;
			}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public partial class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public partial class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent mOnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return mOnClick; } set { mOnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			mOnClick.Invoke();
		}
	}

	public partial class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public partial class ToggleEvent : UnityEvent<bool> { }

		bool mIsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public bool isOn
		{
			get { return mIsOn; }
			set { if (mIsOn == value) return; mIsOn = value; onValueChanged.Invoke(mIsOn); }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public partial class Slider : Selectable
	{
		[Serializable] public partial class SliderEvent : UnityEvent<float> { }

		float mValue;
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public float value
		{
			get { return mValue; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (mValue == v) return;
				mValue = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public partial class Scrollbar : Selectable { }

	public partial class InputField : Selectable
	{
		string mText = "";
		/// <summary>
		/// The setter only stores the text. Unity's setter also applies the character limit and
		/// validation and fires onValueChanged.
		/// </summary>
		public string text { get { return mText; } set { mText = value ?? ""; } }
	}

	public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
		[Serializable] public partial class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		Vector2 mVelocity;
		bool mDragging, mHasPrevPosition;
		Vector2 mPrevPosition;
		public Vector2 velocity { get { return mVelocity; } set { mVelocity = value; } }

		RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

		// The content's and the view's rects in the view's space.
		void GetBounds(out Vector2 contentMin, out Vector2 contentSize, out Vector2 viewMin, out Vector2 viewSize)
		{
			Rect v = viewRect.rect;
			viewMin = v.min;
			viewSize = v.size;
			Vector3[] corners = new Vector3[4];
			content.GetWorldCorners(corners);
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 c in corners)
			{
				Vector3 p = viewRect.InverseTransformPoint(c);
				min = Vector2.Min(min, p);
				max = Vector2.Max(max, p);
			}
			contentMin = min;
			contentSize = max - min;
		}

		float GetNormalizedPosition(int axis)
		{
			if (content == null) return 0f;
			Vector2 cMin, cSize, vMin, vSize;
			GetBounds(out cMin, out cSize, out vMin, out vSize);
			if (cSize[axis] <= vSize[axis]) return vMin[axis] > cMin[axis] ? 1f : 0f;
			return (vMin[axis] - cMin[axis]) / (cSize[axis] - vSize[axis]);
		}

		void SetNormalizedPosition(float value, int axis)
		{
			if (content == null) return;
			Vector2 cMin, cSize, vMin, vSize;
			GetBounds(out cMin, out cSize, out vMin, out vSize);
			float hidden = cSize[axis] - vSize[axis];
			float delta = vMin[axis] - value * hidden - cMin[axis];
			if (Mathf.Abs(delta) <= 0.01f) return;
			Vector3 lp = content.localPosition;
			lp[axis] += delta;
			content.localPosition = lp;
			mVelocity[axis] = 0f;
		}

		public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}


		public virtual void OnBeginDrag(PointerEventData eventData) { mDragging = true; mVelocity = Vector2.zero; }
		/// <summary>
		/// This adds the raw pointer delta to the content and ignores the button and the canvas
		/// scale. Unity converts the pointer into the view's local space and skips any button but
		/// the left one. Velocity is never measured while dragging, so inertia only carries a
		/// velocity set through the property.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null) return;
			Vector3 lp = content.localPosition;
			if (horizontal) lp.x += eventData.delta.x;
			if (vertical) lp.y += eventData.delta.y;
			content.localPosition = lp;
		}
		public virtual void OnEndDrag(PointerEventData eventData) { mDragging = false; }

		// Each frame: the velocity moves the content and decays, the content is kept inside the
		// view unless unrestricted (elastic springs back at once), and listeners hear of any move.
		protected virtual void LateUpdate()
		{
			if (content == null) return;
			float dt = Time.unscaledDeltaTime;
			Vector3 lp = content.localPosition;
			if (!mDragging && mVelocity != Vector2.zero)
			{
				for (int axis = 0; axis < 2; axis++)
				{
					if (!inertia || (axis == 0 ? !horizontal : !vertical)) { mVelocity[axis] = 0f; continue; }
					mVelocity[axis] *= Mathf.Pow(decelerationRate, dt);
					if (Mathf.Abs(mVelocity[axis]) < 1f) mVelocity[axis] = 0f;
					lp[axis] += mVelocity[axis] * dt;
				}
				content.localPosition = lp;
			}
			if (movementType != MovementType.Unrestricted)
			{
				Vector2 cMin, cSize, vMin, vSize;
				GetBounds(out cMin, out cSize, out vMin, out vSize);
				for (int axis = 0; axis < 2; axis++)
				{
					float offset = 0f;
					if (cSize[axis] <= vSize[axis]) offset = vMin[axis] + vSize[axis] - (cMin[axis] + cSize[axis]);
					else if (cMin[axis] > vMin[axis]) offset = vMin[axis] - cMin[axis];
					else if (cMin[axis] + cSize[axis] < vMin[axis] + vSize[axis]) offset = vMin[axis] + vSize[axis] - (cMin[axis] + cSize[axis]);
					if (offset != 0f) { lp[axis] += offset; mVelocity[axis] = 0f; }
				}
				content.localPosition = lp;
			}
			Vector2 pos = new Vector2(lp.x, lp.y);
			if (mHasPrevPosition && pos == mPrevPosition) return;
			bool moved = mHasPrevPosition;
			mPrevPosition = pos;
			mHasPrevPosition = true;
			if (moved) onValueChanged.Invoke(normalizedPosition);
		}
	}

	public partial class LayoutElement : UIBehaviour
	{
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	public abstract partial class LayoutGroup : UIBehaviour
	{
		RectOffset mPadding = new RectOffset();
		public RectOffset padding { get { return mPadding; } set { mPadding = value; } }
	}

	public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public partial class GridLayoutGroup : LayoutGroup { }

	public partial class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
		public FitMode horizontalFit { get; set; }
	}

	public partial class Mask : UIBehaviour
	{
		public bool showMaskGraphic { get; set; } = true;
	}

	public abstract partial class BaseMeshEffect : UIBehaviour { }
	public partial class Shadow : BaseMeshEffect { }
	public partial class Outline : Shadow { }

	public partial class CanvasScaler : UIBehaviour { }

	public partial class GraphicRaycaster : BaseRaycaster
	{
		Canvas canvas { get { return GetComponent<Canvas>(); } }

		public override int sortOrderPriority
		{
			get { Canvas c = canvas; return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority; }
		}
		public override Camera eventCamera
		{
			// Here a screen-space-camera canvas with no world camera gets Camera.main, whereas
			// Unity returns null for it.
			get
			{
				Canvas c = canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay) return null;
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}
		// Nothing is drawn, so there is nothing to hit.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}
}
