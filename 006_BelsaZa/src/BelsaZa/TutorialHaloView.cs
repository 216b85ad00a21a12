/*
 * Drives the tutorial halo with the legacy Animation component, using two images: a mask RawImage
 * whose UV rect is animated to zoom onto a target point, and a fade image. PlayTo and PlayFrom
 * build a translate clip at runtime from mTranslation, add it beside the authored halo clip, and
 * play both forward or backward. FadeIn and FadeOut play the fade clip the same way. Update
 * detects when playback stops, hides the images after a reverse play, and notifies the presenter,
 * which raises the model's focus-done event. Awake must compute the canvas and halo scales before
 * any clip is built.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
    [GUIAttribute(typeof(TutorialHaloPresenter))]
    [RequireComponent(typeof(Animation))]
    [MockModel(typeof(MockTutorialHaloModel))]
    public class TutorialHaloView : GUIBaseView, ITutorialHaloView
    {
        /// <summary>
        /// Name used to add and remove the runtime-built clip; at most one such clip exists,
        /// because each play method calls CleanDynamicClip first.
        /// </summary>
        private const string TranslateAnimName = "translate";

        [SerializeField]
        private RawImage mMask;

        [SerializeField]
        private RawImage mFade;

        /// <summary>
        /// Combined with the mask texture width in Awake to derive mHaloScale.
        /// </summary>
        [SerializeField]
        private float mRadius;

        [SerializeField]
        private AnimationClip mHaloAnimation;

        [SerializeField]
        private AnimationClip mFadeAnimation;

        /// <summary>
        /// Normalized curve shared by all four UV curves: key times are multiplied by the halo clip
        /// length, and key values act as blend factors from the base rect to the target rect.
        /// </summary>
        [SerializeField]
        private AnimationCurve mTranslation;

        /// <summary>
        /// Reciprocal of the canvas size, used to turn canvas coordinates into fractions of the
        /// canvas; for example, a 1000x500 canvas gives (0.001, 0.002).
        /// </summary>
        private Vector2 mInvCanvasScale;
        
        /// <summary>
        /// Playing state from the previous Update, used to catch the single frame on which playback
        /// stops.
        /// </summary>
        private bool mWasPlaying = false;

        private Animation mAnim;
        /// <summary>
        /// UV rect size at the start of a zoom: the mask's authored UV size times mHaloScale.
        /// </summary>
        private Vector2 mBaseZoom;
        private float mHaloScale;

        private TutorialHaloPresenter Presenter
        {
            get
            {
                return mPresenter as TutorialHaloPresenter;
            }
        }

        public bool IsHaloActive
        {
            get
            {
                // True while either image is shown; Update hides them only after a reverse play
                // ends.
                return mMask.IsActive() || mFade.IsActive();
            }
        }

        internal override bool IsActive
        {
            get
            {
                return mIsActive;
            }

            set
            {
                mIsActive = value;
            }
        }

        public override string SortingLayerName
        {
            get
            {
                return "Covering";
            }
        }

        public override void Awake()
        {
            CanvasRefresh.ForceRefresh(GetComponent<Canvas>());
            // The size is read after the canvas refresh above; a zero width or height makes the
            // matching reciprocal infinite.
            Vector2 scale = GetComponent<RectTransform>().sizeDelta;
            mInvCanvasScale = new Vector2(1 / scale.x, 1 / scale.y);
            // Example: radius 256 with a 512-pixel-wide mask texture gives 0.707 * 256 / 512 =
            // 0.3535.
            mHaloScale = 0.707f * mRadius / mMask.texture.width;
            mBaseZoom = mMask.uvRect.size * mHaloScale;
            base.Awake();
        }

        public void Start()
        {
            // Fetched in Start, so Update and the play methods depend on Start having run;
            // RequireComponent guarantees the component exists.
            mAnim = GetComponent<Animation>();
        }

        public void OnDisable()
        {
            // Removes the runtime clip so a disabled view does not keep it on the Animation.
            CleanDynamicClip();
        }

        public void Update()
        {
            // Fires only on the first frame after playback stops, which is why mWasPlaying is
            // updated after this check.
            if (!mAnim.isPlaying && mWasPlaying)
            {
                // A negative speed marks a reverse play; SetSpeedAndTime gives the halo and fade
                // states the same speed, so any reverse play, PlayFrom or FadeOut, hides both
                // images.
                if (mAnim[mHaloAnimation.name].speed < 0)
                {
                    mMask.gameObject.SetActive(false);
                }

                if (mAnim[mFadeAnimation.name].speed < 0)
                {
                    mFade.gameObject.SetActive(false);
                }

                // Reported after forward and reverse plays alike, so focus-done fires both when
                // the halo opens and when it closes.
                Presenter.OnAnimationDone();
            }
            mWasPlaying = mAnim.isPlaying;
        }

        public void PlayTo(Vector2 target, Vector2 scale)
        {
            // Removes the previous translate clip so the new one can be added under the same name.
            CleanDynamicClip();
            var clip = CreateDynamicClip(target, scale);
            mAnim.AddClip(clip, TranslateAnimName);
            mMask.gameObject.SetActive(true);

            // Called after AddClip so the new translate state also exists and gets configured;
            // speed 1 from normalized time 0 runs the states forward from their start.
            SetSpeedAndTime(1f, 0f);
            mAnim.Play(mHaloAnimation.name);
            // The translate state is on layer 2, so playing it does not stop the halo clip on
            // layer 1, and the two run together.
            mAnim.Play(TranslateAnimName);
        }

        public void PlayFrom(Vector2 source, Vector2 scale)
        {
            CleanDynamicClip();
            var clip = CreateDynamicClip(source, scale);
            mAnim.AddClip(clip, TranslateAnimName);
            mMask.gameObject.SetActive(true);

            // Speed -1 from normalized time 1 runs the clips backward from their end, zooming from
            // the given point back out to the base rect.
            SetSpeedAndTime(-1f, 1f);
            mAnim.Play(mHaloAnimation.name);
            mAnim.Play(TranslateAnimName);
        }

        public void FadeIn()
        {
            CleanDynamicClip();
            // The fade clip plays alone, and CleanDynamicClip leaves no translate state for
            // SetSpeedAndTime to configure.
            mFade.gameObject.SetActive(true);
            SetSpeedAndTime(1f, 0f);
            mAnim.Play(mFadeAnimation.name);
        }

        public void FadeOut()
        {
            CleanDynamicClip();
            mFade.gameObject.SetActive(true);
            SetSpeedAndTime(-1f, 1f);
            mAnim.Play(mFadeAnimation.name);
        }

        private void SetSpeedAndTime(float speed, float normalizedTime)
        {
            var state = mAnim[mHaloAnimation.name];
            // Halo and fade share layer 1 and the translate clip uses layer 2; Clamp holds the
            // last frame instead of looping.
            state.layer = 1;
            state.speed = speed;
            state.normalizedTime = normalizedTime;
            state.wrapMode = WrapMode.Clamp;

            state = mAnim[mFadeAnimation.name];
            state.layer = 1;
            state.speed = speed;
            state.normalizedTime = normalizedTime;
            state.wrapMode = WrapMode.Clamp;

            // The translate state exists only between a play method's AddClip and the next
            // CleanDynamicClip.
            if (mAnim.GetClip(TranslateAnimName) != null)
            {
                state = mAnim[TranslateAnimName];
                state.layer = 2;
                state.speed = speed;
                state.normalizedTime = normalizedTime;
                state.wrapMode = WrapMode.Clamp;
            }
        }

        private AnimationClip CreateDynamicClip(Vector2 target, Vector2 scale)
        {
            var clip = new AnimationClip();

            // Translate keys are stretched to the halo clip's length so both clips finish
            // together.
            var len = mHaloAnimation.length;
            // Turns the target from canvas units into a fraction of the canvas; for example, x =
            // 250 on a 1000-wide canvas gives 0.25.
            Vector2 haloTarget = Vector2.Scale(target, mInvCanvasScale);
            // Final UV size: scale is divided by mHaloScale, converted to a canvas fraction, then
            // inverted and doubled. For example, scale 100, mHaloScale 0.5 and width 1000 give
            // 0.2, then 2 / 0.2 = 10. A zero scale component gives an infinite size.
            Vector2 maskScale = Vector2.Scale(scale / mHaloScale, mInvCanvasScale);
            maskScale = new Vector2(2 / maskScale.x, 2 / maskScale.y);

            Keyframe[] keys = mTranslation.keys;

            var widthKeys = new Keyframe[keys.Length];
            var heightKeys = new Keyframe[keys.Length];
            var xKeys = new Keyframe[keys.Length];
            var yKeys = new Keyframe[keys.Length];

            // Each key is a copy of the mTranslation key, so its tangents stay as authored and
            // only time and value are replaced.
            for (var i = 0; i < keys.Length; i++)
            {
                widthKeys[i] = keys[i];
                heightKeys[i] = keys[i];
                widthKeys[i].time *= len;
                heightKeys[i].time *= len;
                // A key value of 0 gives the base zoom and 1 gives the target zoom; for example,
                // 0.5 between 0.35 and 10 gives 5.175.
                widthKeys[i].value = Mathf.Lerp(mBaseZoom.x, maskScale.x, keys[i].value);
                heightKeys[i].value = Mathf.Lerp(mBaseZoom.y, maskScale.y, keys[i].value);

                xKeys[i] = keys[i];
                yKeys[i] = keys[i];
                xKeys[i].time *= len;
                yKeys[i].time *= len;
                // Blends the offset between a rect centred on the texture, 0.5 - 0.5 * width, and
                // a rect shifted by the target, 0.5 - (target + 0.5) * width; for example, width
                // 10 and target 0.25 end at 0.5 - 7.5 = -7.
                xKeys[i].value = Mathf.Lerp(-.5f * widthKeys[i].value, (-haloTarget.x - .5f) * widthKeys[i].value, keys[i].value) + .5f;
                yKeys[i].value = Mathf.Lerp(-.5f * widthKeys[i].value, (-haloTarget.y - .5f) * heightKeys[i].value, keys[i].value) + .5f;
            }

            // Clips played through the legacy Animation component must be marked legacy.
            clip.legacy = true;
            // The curves bind to the RawImage on the child at path "HaloMask" relative to this
            // object, so that child must keep its name.
            clip.SetCurve("HaloMask", typeof(RawImage), "m_UVRect.width", new AnimationCurve(widthKeys));
            clip.SetCurve("HaloMask", typeof(RawImage), "m_UVRect.height", new AnimationCurve(heightKeys));
            clip.SetCurve("HaloMask", typeof(RawImage), "m_UVRect.x", new AnimationCurve(xKeys));
            clip.SetCurve("HaloMask", typeof(RawImage), "m_UVRect.y", new AnimationCurve(yKeys));

            return clip;
        }

        private void CleanDynamicClip()
        {
            // Uses the implicit bool of the returned clip, which is true when a clip by that name
            // is attached.
            if (mAnim.GetClip(TranslateAnimName))
            {
                mAnim.RemoveClip(TranslateAnimName);
            }
        }

        /// <summary>
        /// This view neither blocks nor restores input.
        /// </summary>
        public override void DisableInput()
        {
        }

        public override void EnableInput()
        {
        }
    }
}
