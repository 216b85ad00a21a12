/*
 * Drives one on-screen dialog character portrait: a body image, an emotion overlay that
 * cross-fades between textures, a text bubble, emotion particle objects and a vignette panel.
 * Concrete subclasses implement text display, character switching and leaving, and call Set to
 * apply a body and then an emotion. SetBody sizes and places the body, then samples its texture to
 * re-anchor the emotion FX to the body's edges. SetEmotionFX turns on at most one FX object for
 * this character and, outside cheat calls, clears FX on every other controller held by
 * DialogStateMachine. OnNext turns player input into either finishing the text reveal or moving to
 * the next dialog line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ArticyEngine;
using Common;
using DG.Tweening;
using Localization;
using CoreEngine.BundleManager;

namespace Dialog
{
	public abstract class BaseCharacterCtrl : MonoBehaviour
	{
		protected RectTransform _thisTransform;
		[SerializeField]
		protected RectTransform _bodyPosition;
		[SerializeField]
		protected RectTransform _emotionPosition;
		[SerializeField]
		protected RectTransform _emotionTransitionPosition;
		[SerializeField]
		protected RawImage _bodyGraphic;
		[SerializeField]
		protected RawImage _emotionGraphic;
		[SerializeField]
		protected RawImage _emotionTransition;
		[SerializeField]
		protected Animation _textBubble;
		[SerializeField]
		private GameObject mBubbleArrow = null;
		[SerializeField]
		protected Text _characterName;
		[SerializeField]
		protected Text _text;
		[SerializeField]
		protected VignettesController _vignettesController;

		// DEBUG
		[SerializeField]
		protected Text _debugName;
		[SerializeField]
		protected Text _debugEmotion;

		/// <summary>
		/// Pairs a texture with its offset; the y offset is negated when applied as
		/// anchoredPosition, so a positive y moves the image down.
		/// </summary>
		protected class CharacterVariation
		{
			public Texture2D texture;
			public Vector2 position;

			public CharacterVariation(Texture2D texture, Vector2 position)
			{
				this.texture = texture;
				this.position = position;
			}
		}

		// We assume the character is to the screen left by default and
		// we need to mirror it if the character is on the right.
		[SerializeField]
		protected float _screenSide;

		// FX
		[SerializeField]
		private GameObject[] mFacingEmotionFX;
		[SerializeField]
		private GameObject[] mBackEmotionFX;

		private int mLastEmotionFX = int.MaxValue;
		/// <summary>
		/// Starts as Neutral (index 2), so the first SetEmotionFX call measures its distance from
		/// Neutral.
		/// </summary>
		private CHARACTER_VARIATIONS mLastEmotion = CHARACTER_VARIATIONS._Neutral;
		/// <summary>
		/// Values index both mFacingEmotionFX and mBackEmotionFX, so each array needs at least six
		/// slots. The order also sets which emotions count as neighbours in SetEmotionFX.
		/// </summary>
		private readonly IDictionary<CHARACTER_VARIATIONS, int> EmotionFXMapping = 
			new Dictionary<CHARACTER_VARIATIONS, int>()
			{
				{ CHARACTER_VARIATIONS._Surprised, 0 },
				{ CHARACTER_VARIATIONS._Happy, 1 },
				{ CHARACTER_VARIATIONS._Neutral, 2 },
				{ CHARACTER_VARIATIONS._Wondering, 3 },
				{ CHARACTER_VARIATIONS._Sad, 4 },
				{ CHARACTER_VARIATIONS._Angry, 5 }
			};

		// BEGIN IUnityProps

		private Texture2D _backgroundTexture;
		public bool IsBack { get; set; }
		[HideInInspector]
		public virtual Texture2D backgroundTexture
		{
			get
			{
				return this._backgroundTexture;
			}
			set
			{
				this._backgroundTexture = value;
			}
		}
		// END IUnityProps

		protected CharacterPositionParser _characterPositionParser;
		/// <summary>
		/// Filled by subclasses; SetEmotion reads the _Neutral entry when no emotion texture has
		/// been shown yet.
		/// </summary>
		protected Dictionary<CHARACTER_VARIATIONS, CharacterVariation> _characterVariations;
		protected string _currentCharacter;
		public string currentCharacter
		{
			get
			{
				return this._currentCharacter;
			}
		}
		protected CHARACTER_VARIATIONS _currentEmotion;
		protected Tween _currentTween;
		protected CHARACTER_STATES _currentState;
		protected CHARACTER_STATES currentState
		{
			get
			{
				return this._currentState;
			}
		}

		/// <summary>
		/// Gates OnNext; it is cleared before ShowNextDialog so later presses are ignored until it
		/// is set again.
		/// </summary>
		protected bool mHasFocus = false;
		protected TextAnimatorUtils mTextAnimatorUtils = new TextAnimatorUtils(); 

		protected CharacterVariation mIncommingEmotion;

		/// <summary>
		/// Subclasses depend on _thisTransform and _characterVariations existing, which only holds
		/// once Awake has run.
		/// </summary>
		private void Awake()
		{
			this._thisTransform = this.GetComponent<RectTransform>();
			this._characterVariations = new Dictionary<CHARACTER_VARIATIONS, CharacterVariation>();
			this._emotionTransition.gameObject.SetActive(false);
		}

		public bool isRevealing
		{
			get
			{
				return this.mTextAnimatorUtils.IsPlaying;
			}
		}

		public abstract void DisplayText(string text);

		public abstract void DisplayText(string characterName, string text);

		public abstract void SetCharacter(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None);

		public abstract void SetCharacterNoTransition(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None);

		public abstract void SetCharacterWithTransition(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None, System.Action onCompleteLeave = null, System.Action onCompleteEnter = null);

		public abstract void SetEmotion(CHARACTER_VARIATIONS emotion);

		public abstract void Leave(System.Action onComplete = null);

		public void HideAndResetVignettes()
		{
			this._vignettesController.HideAndResetVignettes();
		}

		public void ResetVignettes()
		{
			this._vignettesController.ResetVignettes();
		}

		public void DisplayVignettes(IArticySubDialog subDialog)
		{
			this._vignettesController.DisplayVignettes(subDialog);
		}

		protected void ResetText()
		{
			this._text.text = string.Empty;
		}

		public void HideText()
		{
			this.ResetText();
			this._vignettesController.HideAndResetVignettes();
			// Plays the bubble clip backwards at double speed from its end, then deactivates the
			// bubble after the full clip length. For a 1 s clip the reverse ends at 0.5 s and the
			// bubble hides at 1 s.
			if (this._textBubble.gameObject.activeSelf)
			{
				this._textBubble[this._textBubble.clip.name].speed = -2;
				this._textBubble[this._textBubble.clip.name].normalizedTime = 1;
				this._textBubble.Play();
				this.DelayedAction(() =>
				{
					this._textBubble.gameObject.SetActive(false);
				}, this._textBubble.clip.length);
			}
		}

		public void SetEmotionFX(CHARACTER_VARIATIONS emotion, bool fromCheat = false)
        {
			// Emotions outside the mapping, such as None, change nothing: previous FX and
			// mLastEmotion stay as they were.
			if (!EmotionFXMapping.ContainsKey(emotion))
			{
				return;
			}

			GameObject[] targetEmotions = IsBack ? mBackEmotionFX : mFacingEmotionFX;
			int targetEmotionIdx = EmotionFXMapping[emotion];
			int prevEmotionIdx = EmotionFXMapping[mLastEmotion];

			// FX plays for cheats, for Surprised (0) or Angry (5, which is Count - 1), or when the
			// index jump is 2 or more. Neutral(2) to Sad(4) plays; Neutral(2) to Wondering(3) does
			// not, though other FX are still cleared.
			bool playEmotionFX =
				fromCheat ||
				targetEmotionIdx == 0 ||
				targetEmotionIdx == EmotionFXMapping.Count - 1 ||
				!(System.Math.Abs(targetEmotionIdx - prevEmotionIdx) < 2);

			GameObject targetObject = targetEmotions[targetEmotionIdx];
			// Deactivates all FX on the other registered controllers, so that only this character
			// can show an emotion effect.
			if (!fromCheat)
			{
				// Clear non-target emotion
				foreach (BaseCharacterCtrl character in MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Values)
				{
					// Filter current character
					if (character != this)
					{
						character.ClearEmotionFX(null);
					}
				}
			}

			// The target is left untouched, so repeating the same emotion keeps an already active
			// FX on even when playEmotionFX is false. A null slot clears everything.
			ClearEmotionFX(targetObject);

			if (playEmotionFX && targetObject != null)
			{
				targetObject.SetActive(true);
			}

			// Recorded even when no FX played, so the next call measures its distance from this
			// emotion.
			mLastEmotionFX = targetEmotionIdx;
			mLastEmotion = emotion;
		}

		/// <summary>
		/// Deactivates every FX object in both arrays, whatever IsBack is, except targetEmotion;
		/// passing null clears them all.
		/// </summary>
		private void ClearEmotionFX(GameObject targetEmotion)
		{
			foreach (GameObject[] emotions in new GameObject[][] { mBackEmotionFX, mFacingEmotionFX })
			{
				foreach (GameObject emotionGO in emotions)
				{
					if (emotionGO != null && emotionGO != targetEmotion)
					{
						emotionGO.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// The body is set first because SetBody re-anchors the FX parents that SetEmotionFX then
		/// activates.
		/// </summary>
		protected void Set(CharacterVariation baseVariation, CHARACTER_VARIATIONS emotion)
		{
			this.SetBody(baseVariation.texture, baseVariation.position);
			SetEmotionFX(emotion);
		}

		/// <summary>
		/// SetEmotion calls SetEmotionFX again with the same emotion; that second call sees a
		/// distance of 0 and leaves the FX state as it is.
		/// </summary>
		protected void Set(CharacterVariation baseVariation, CharacterVariation emotionVariation, CHARACTER_VARIATIONS emotion)
		{
			this.Set(baseVariation, emotion);
			this.SetEmotion(emotionVariation, emotion);
		}

		protected void SetBody(Texture2D bodyTexture, Vector2 offset)
		{
			if (FlowToolUtils.IsFlowTool)
			{
				this._debugName.text = this._currentCharacter;
			}

			this._bodyGraphic.texture = bodyTexture;
			// Outside high resolution the texture is shown at double size: a 256x512 texture gets
			// a 512x1024 sizeDelta.
			this._bodyPosition.sizeDelta = new Vector2(bodyTexture.width * (ProfileConfigHelper.IsHiResolution() ? 1 : 2), bodyTexture.height * (ProfileConfigHelper.IsHiResolution() ? 1 : 2));
			this._bodyPosition.anchoredPosition = new Vector2(offset.x, -offset.y);

			UpdateEmotionOffset();
		}

		/// <summary>
		/// Downsamples the body to 16x16 and reads the row at height * 0.75 (row 12, counting from
		/// the bottom). It finds the first and last pixels with alpha 0.5 or more. Those indices
		/// over 16 set the anchor x of the facing FX parent (right edge) and the back FX parent
		/// (left edge). Opaque columns 4 through 11 give 0.25 and 0.6875.
		/// </summary>
		private void UpdateEmotionOffset()
		{
			// Auto align FX with character emotions
			RenderTexture currentRenderTexture = RenderTexture.active;
			RenderTexture tempTex = RenderTexture.GetTemporary(16, 16);
			RenderTexture.active = tempTex;

			// Blit the pixels on texture to the RenderTexture
			Graphics.Blit(this._bodyGraphic.texture, tempTex);

			// Create a new readable Texture2D to copy the pixels to it
			var tempTex2D = new Texture2D(tempTex.width, tempTex.height, TextureFormat.ARGB32, false);

			// Copy the pixels from the RenderTexture to the new Texture
			tempTex2D.ReadPixels(new Rect(0, 0, tempTex.width, tempTex.height), 0, 0);
			// Restores the render target that was active before reading, then returns the
			// temporary texture to the pool.
			RenderTexture.active = currentRenderTexture;
			RenderTexture.ReleaseTemporary(tempTex);
			tempTex2D.Apply(updateMipmaps: false, makeNoLongerReadable: false);

			// Scan line for pixels
			// The logic is very simple. Get first pixel that is opaque from left most and right most

			Color[] pixels = tempTex2D.GetPixels(
					0, 
					(int)(tempTex2D.height * 0.75f), 
					tempTex2D.width, 
					1);

			// If the row has no opaque pixel, minX stays 16 and maxX stays -1, which gives anchors
			// of 1.0 and -0.0625.
			int minX = pixels.Length; // By def is the far most
			int maxX = -1;

			for (int i = 0; i < pixels.Length; i++) 
			{
				// Ignore translucent pixels
				bool isPixelTranslucent = pixels[i].a < 0.5f;
				if (isPixelTranslucent)
				{
					continue;
				}
				minX = System.Math.Min(minX, i);
				maxX = System.Math.Max(maxX, i);
			}

			// Shift emotions to lines presented
			float t_left = (float)minX / (float)tempTex.width;
			float t_right = (float)maxX / (float)tempTex.width;

			RectTransform t_facing_transform  = null;
			// Only the parent of the first non-null effect is moved; anchorMin and anchorMax are
			// made equal so x becomes a single point while y is kept.
			foreach (GameObject effect in mFacingEmotionFX)
			{
				if (effect != null)
				{
					// All facing effects share the same parent transform
					t_facing_transform = (RectTransform)(effect.transform.parent);
					break;
				}
			}

			if (t_facing_transform != null)
			{
				t_facing_transform.anchorMin = t_facing_transform.anchorMax 
					= new Vector2(t_right, t_facing_transform.anchorMax.y);
			}

			RectTransform t_back_transform = null;
			foreach (GameObject effect in mBackEmotionFX)
			{
				if (effect != null)
				{
					// All back effects share the same parent transform
					t_back_transform = (RectTransform)(effect.transform.parent);
					break;
				}
			}

			if (t_back_transform != null)
			{
				t_back_transform.anchorMin = t_back_transform.anchorMax 
					= new Vector2(t_left, t_back_transform.anchorMax.y);
			}
		}

		/// <summary>
		/// Three paths: with no emotion texture yet, it shows neutral and swaps later; with the
		/// same texture, it does nothing; otherwise it cross-fades.
		/// </summary>
		protected void SetEmotion(CharacterVariation emotionVariation, CHARACTER_VARIATIONS emotion)
		{
			SetEmotionFX(emotion);

			if (FlowToolUtils.IsFlowTool)
			{
				// Reads _currentEmotion, not the emotion argument, and drops the first character
				// of the enum name, so _Happy shows as Happy.
				this._debugEmotion.text = this._currentEmotion.ToString().Substring(1);
			}

			// On first display the neutral face appears at once and the target is stored; the
			// coroutine swaps it in after 0.5 s without a fade. The dictionary must hold _Neutral
			// here.
			if (this._emotionGraphic.texture == null)
			{
				CharacterVariation baseVariation = this._characterVariations[CHARACTER_VARIATIONS._Neutral];
				this.mIncommingEmotion = emotionVariation;

				this._emotionGraphic.texture = baseVariation.texture;
				this._emotionPosition.sizeDelta = new Vector2(baseVariation.texture.width * (ProfileConfigHelper.IsHiResolution() ? 1 : 2), baseVariation.texture.height * (ProfileConfigHelper.IsHiResolution() ? 1 : 2));
				this._emotionPosition.anchoredPosition = new Vector2(baseVariation.position.x, -baseVariation.position.y);

				StartCoroutine(this.SetIncommingEmotion());
				return;
			}
			else if (this._emotionGraphic.texture == emotionVariation.texture)
			{
				return;
			}

			// The new texture is placed transparent on the transition image. Both images are
			// tweened over emotionTweenTime, and on completion the texture, size and position move
			// to the main graphic and the transition image is hidden again.
			this._emotionTransition.gameObject.SetActive(true);
			this._emotionTransition.texture = emotionVariation.texture;
			this._emotionTransition.color = new Color(1, 1, 1, 0);
			this._emotionTransitionPosition.sizeDelta = new Vector2(emotionVariation.texture.width * (ProfileConfigHelper.IsHiResolution() ? 1 : 2), emotionVariation.texture.height * (ProfileConfigHelper.IsHiResolution() ? 1 : 2));
			this._emotionTransitionPosition.anchoredPosition = new Vector2(emotionVariation.position.x, -emotionVariation.position.y);

			DOTween.To(
				() => this._emotionGraphic.color,
				x => this._emotionGraphic.color = x,
				new Color(1, 1, 1, 0),
				MonoSingletonPrefab<DialogSettings>.Instance.emotionTweenTime);
			DOTween.To(
				() => this._emotionTransition.color,
				x => this._emotionTransition.color = x,
				Color.white,
				MonoSingletonPrefab<DialogSettings>.Instance.emotionTweenTime).OnComplete(
					() =>
					{
						this._emotionGraphic.texture = this._emotionTransition.texture;
						this._emotionGraphic.color = Color.white;
						this._emotionTransition.color = Color.clear;
						this._emotionPosition.sizeDelta = this._emotionTransitionPosition.sizeDelta;
						this._emotionPosition.anchoredPosition = this._emotionTransitionPosition.anchoredPosition;
						this._emotionTransition.gameObject.SetActive(false);
					});
		}

		/// <summary>
		/// After the wait it stops if the graphic, its transform or the pending emotion is null.
		/// Otherwise it applies the pending emotion with the same resolution scaling and clears it.
		/// </summary>
		private IEnumerator SetIncommingEmotion()
		{
			yield return new WaitForSeconds(0.5f);

			if (this._emotionGraphic == null ||
			    this._emotionPosition == null ||
			    this.mIncommingEmotion == null)
			{
				yield break;
			}

			this._emotionGraphic.texture = this.mIncommingEmotion.texture;
			this._emotionPosition.sizeDelta = new Vector2(this.mIncommingEmotion.texture.width * (ProfileConfigHelper.IsHiResolution() ? 1 : 2), this.mIncommingEmotion.texture.height * (ProfileConfigHelper.IsHiResolution() ? 1 : 2));
			this._emotionPosition.anchoredPosition = new Vector2(this.mIncommingEmotion.position.x, -this.mIncommingEmotion.position.y);

			this.mIncommingEmotion = null;
		}

		public void OnNext()
		{
			// Input is ignored without focus or while the bubble animation runs.
			if (mHasFocus && !this._textBubble.isPlaying)
			{
				if (this.isRevealing)
				{
					mTextAnimatorUtils.CompleteFill();
				}
				else if (MonoSingletonPrefab<DialogStateMachine>.Instance.leftVignettesController.canSkip &&
					     MonoSingletonPrefab<DialogStateMachine>.Instance.rightVignettesController.canSkip)
				{
					mHasFocus = false;
					MonoSingletonPrefab<DialogController>.Instance.ShowNextDialog();
				}
			}
		}

		/// <summary>
		/// Sets only the arrow's world-space x, keeping its y and z; without an arrow this does
		/// nothing.
		/// </summary>
		public void SetBubbleArrowPositionX(float x)
		{
			if (mBubbleArrow != null)
			{
				Transform t = mBubbleArrow.GetComponent<Transform>();
				Vector3 tPos = t.position;

				tPos.x = x;

				t.position = tPos;
			}
		}
	}
}
