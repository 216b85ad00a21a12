namespace BelsaZa
{
    using System.Collections;
    using DarkTonic.MasterAudio;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// View of HO hint which make the preview of the object requested the player.
    /// </summary>
    [GUI(typeof(HO_PreviewObjectPresenter))]
    public sealed class HO_PreviewObjectView : GUIBaseView, IHO_PreviewObjectView
    {
        #region Constants
        /// <summary>
        ///  Maximum blur used to blur the initial preview image.
        /// </summary>
        private const float MaxBlur = 25f;
        #endregion

        #region Inspector
        
        /// <summary>
        /// The preview object image.
        /// </summary>
        [SerializeField] private Image mObjectImage;

        /// <summary>
        /// The preview object.
        /// </summary>
        [SerializeField] private GameObject mPreviewObject;

        /// <summary>
        /// The progress text.
        /// </summary>
        [SerializeField] private Text mProgressText;

        /// <summary>
        /// The preview animator (which sparckles).
        /// </summary> 
        [SerializeField] private Animation mAnimator;
        #endregion

        #region Variables
        /// <summary>
        /// Whether [is end animation done].
        /// </summary>
        private bool mIsEndAnimDone;

        /// <summary>
        /// Whether [disposed].
        /// </summary>
        private bool mDisposed;
        #endregion

        /// <summary>
        /// Ratio applied to the minimum size preview image in comparison to the required object.
        /// </summary> 
        [Range(0f, 1f)]
        [SerializeField] private float mMinimumSizeOnImageSizeRatio = 0.5f;

        /// <summary>
        /// Length of time of the preview.
        /// </summary>
        private float mPreviewLenght = 4f;

        #region Properties
        /// <summary>
        /// Returns the presenter.
        /// </summary>
        private HO_PreviewObjectPresenter Presenter
        {
            get { return this.mPresenter as HO_PreviewObjectPresenter; }
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Called by Unity before all the object's methods execution.
        /// </summary>
        public void Start()
        {
            MasterAudio.PlaySoundAndForget("HO_Hint_Preview");

            // The shared material is cloned so blur and saturation changes below touch only this
            // preview; Dispose destroys this clone.
            mObjectImage.material = Instantiate(mObjectImage.material);
            // The image starts fully blurred and grayscale; Update clears both once the fill
            // reaches 1.
            mObjectImage.materialForRendering.SetFloat("_MaxBlur", MaxBlur);
            mObjectImage.materialForRendering.SetFloat("_BlurAmount", 1f);
            mObjectImage.materialForRendering.SetFloat("_SaturationAmount", 0f);
        }

        /// <summary>
        /// Initializes the view from the presenter value.
        /// </summary>
        public void Initialize()
        {
            // A length of zero or less makes Update fill the image at once on the next frame.
            this.mPreviewLenght = this.Presenter.PreviewLength;
        }

        /// <summary>
        /// Called on every frame.
        /// Increments the preview percentage in regards of the timer.
        /// </summary>
        public void Update()
        {
            if (this.mObjectImage.fillAmount < 1f)
            {
                if (this.mPreviewLenght <= 0f)
                {
                    this.mObjectImage.fillAmount = 1f;
                }
                else
                {
                    // Fill grows linearly with time; with a length of 4 seconds, a 0.02 second
                    // frame adds 0.005.
                    this.mObjectImage.fillAmount += Time.deltaTime / this.mPreviewLenght;
                }

                // The percentage is truncated, so it shows 99% until the fill is exactly 1.
                this.mProgressText.text = string.Format("{0}%", (int)(this.mObjectImage.fillAmount * 100));
            }
            else if (!this.mIsEndAnimDone)
            {
                // Set first so the end sequence and the presenter callback run once only.
                this.mIsEndAnimDone = true;
                this.mAnimator.Play();
                this.mObjectImage.materialForRendering.SetFloat("_BlurAmount", 0f);
                this.mObjectImage.materialForRendering.SetFloat("_SaturationAmount", 1f);
                this.Presenter.AnimationCompleted();
                MasterAudio.StopAllOfSound("HO_Hint_Preview");
            }
        }
        
        /// <summary>
        /// Call to ensure that the object will destroy himself correctly.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            if (!this.mDisposed)
            {
                // Dispose may run before the fill completes, so the looping preview sound is
                // stopped here as well.
                MasterAudio.StopAllOfSound("HO_Hint_Preview");
                MasterAudio.PlaySoundAndForget("HO_Hint_Preview_Stop_V2");

                if (this.mPreviewObject != null)
                {
                    Destroy(this.mPreviewObject);
                    this.mPreviewObject = null;
                }

                if (this.mObjectImage != null)
                {
                    // Destroys the per-instance material cloned in Start, not the shared one.
                    Destroy(this.mObjectImage.material);
                    this.mObjectImage.material = null;
                    this.mObjectImage.sprite = null;
                }

                // Guards against a second dispose replaying the stop sound and destroying objects
                // twice.
                this.mDisposed = true;
            }

            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Sets the sprite of the object to preview.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        public void SetSprite(Sprite sprite)
        {
            RectTransform rect = this.mObjectImage.gameObject.GetComponent<RectTransform>();

            Vector2 spriteSize = sprite.rect.size;
            Vector2 minSizeDelta = rect.sizeDelta * this.mMinimumSizeOnImageSizeRatio;

            // Enlarges the rect only for sprites narrow or short against the minimum while still
            // fitting the other axis; with a 200x200 rect and ratio 0.5, a 80x150 sprite gets a
            // 100x100 rect.
            if ((spriteSize.x < minSizeDelta.x && spriteSize.y <= rect.sizeDelta.y) ||
                (spriteSize.y < minSizeDelta.y && spriteSize.x <= rect.sizeDelta.x))
            {
                rect.sizeDelta = minSizeDelta;
            }

            // Blur scales with display size over texture height; a 100 high rect on a 200 high
            // texture gives 12.5.
            float maxblur = rect.sizeDelta.y / sprite.texture.height * HO_PreviewObjectView.MaxBlur;
            this.mObjectImage.materialForRendering.SetFloat("_MaxBlur", maxblur);
            this.mObjectImage.sprite = sprite;
        }

        /// <summary>
        /// Sets the position of the object to preview.
        /// </summary>
        /// <param name="position">The position.</param>
        public void SetPosition(Vector3 position)
        {
            // Positioning is deferred so layout for this frame has finished first.
            this.StartCoroutine(this.SetPositionDelayed(position));
        }

        #region Private methods
        /// <summary>
        /// At the next end of frame, sets the position on the scene.
        /// </summary>
        /// <param name="pos">The position you want the object go.</param>
        /// <returns>
        /// Fulfilled when one end of frame and a shor wait is passed.
        /// </returns>
        private IEnumerator SetPositionDelayed(Vector3 pos)
        {
            yield return new WaitForEndOfFrame();
            // A zero-second wait pushes the move to a later frame after the end-of-frame wait.
            yield return new WaitForSeconds(0f);

            // Depth is flattened to keep the preview on the UI plane.
            pos.z = 0f;
            this.mPreviewObject.transform.position = pos;
            this.mPreviewObject.SetActive(true);
            // Forces the image to rebuild its mesh after being moved and activated.
            this.mPreviewObject.GetComponent<Image>().SetVerticesDirty();
        }
        #endregion

        /// <summary>
        /// Closes the preview.
        /// </summary>
        /// <param name="targetID">The target ID to close preview on that instance.</param>
        public bool ClosePreviewOfTarget(string targetID)
        {
            // Only the preview whose presenter target matches is closed; others return false.
            if (targetID == this.Presenter.TargetID)
            {
                this.CloseGui();
                return true;
            }

            return false;
        }
    }
}
