/*
 * Drives one hidden item in a UV-light search. Each frame it measures how far the item is from the
 * light's transform, and once the light rests close enough and the minigame allows it, it plays a
 * fade-in driven by the minigame's alpha curve. When the fade finishes, the item counts as found.
 * Start derives both trigger distances from the light rect's width and the minigame's magnifier
 * scale, so uvLightTr and esMinigame must be set before Start runs. Hidden and found states are
 * reported upward with SendMessageUpwards, and the SetNew* methods size, rotate and offset the
 * item during setup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Minigames.ExtractSubstance {
    public class ItemToFind : MonoBehaviour {

        public Material visibleMat;
        public UIFX.Flash flashAnim;

        public Image itemImageUp;
        public Image itemImege;
        Animator itemImageUpAnimator;

        Transform uvLightTr;

        Transform myTr;

        bool isFound = false;               //Object already found
        bool isStartVisible = false;        //Object is going to change to green
											//None distace are in pixels in (0, 0) where is the canvas
        float distanceForVisible;           //Distance to start visible change
        float distanceForActivation;        //Distance to start object detection


        [SerializeField]
        ExtractSubstanceMinigame esMinigame;

        /// <summary>
        /// True while UpdateVisibleAnim advances the fade; cleared by HideItem or when the fade
        /// completes.
        /// </summary>
        bool mStartVisibleAnim = false;
        /// <summary>
        /// False when the item starts inside the activation radius. While false it blocks
        /// StartVisible, and it becomes true again only after the light moves beyond
        /// distanceForActivation, so an item spawned under the light is not revealed at once.
        /// </summary>
        bool mIsDetectionAllowed = true;
        float timeCounterForVisibleAnim = 0;
        /// <summary>
        /// Offset added to the item's world position before every distance check; set through
        /// SetNewCenter.
        /// </summary>
        Vector3 newCenter;
        float randomAngle;

        public float RandomAngle
        {
            get
            {
                return randomAngle;
            }
        }

        public Transform UvLightTr
        {
            get
            {
                return uvLightTr;
            }
            set
            {
                uvLightTr = value;
            }
        }

		void Start() {
			mStartVisibleAnim = false;
			timeCounterForVisibleAnim = 0f;

			// Compute distances based on the type of UVLight bruhs
			var sizeDelta = (uvLightTr as RectTransform).rect.width;

			// The reveal radius is smaller than the activation radius. For example, with a width
			// of 200 and a scale of 1, the reveal radius is 80 and the activation radius is 125.
			distanceForVisible = sizeDelta * esMinigame.RLDData._magnifierScale / 2.5f;

			distanceForActivation = sizeDelta * esMinigame.RLDData._magnifierScale / 1.6f;

			isFound = false;
			isStartVisible = false;
			itemImageUpAnimator = itemImageUp.GetComponent<Animator>();
			myTr = transform;

			// Starts with detection and the image disabled if the light already lies within the
			// activation radius.
			ActivateItem(!IsWithinRangeOfUVLight(distanceForActivation));
		}

		void Update () {

			// Detection runs only for items not yet found and only after gameplay has started; the
			// fade at the end of Update still advances either way.
			if (!isFound && esMinigame.StartedGameplay)
            {
                if (IsWithinRangeOfUVLight(distanceForVisible))
                {
                    // The reveal needs the light to be resting and detection to be allowed, and
                    // the minigame may still refuse it inside StartVisible.
                    if(!isStartVisible && esMinigame.IsLightStay && mIsDetectionAllowed)
                    {
                        isStartVisible = StartVisible();
                    }
                }
                else
                {
                    // Detection is re-enabled only beyond the larger radius. With the example
                    // above, the light must leave 125 units, not just 80, which gives a band where
                    // the state does not flicker.
                    if(!mIsDetectionAllowed && !IsWithinRangeOfUVLight(distanceForActivation))
                    {
                        ActivateItem(true);
					}

					// Moving the light out of the reveal radius during the fade cancels it and
					// resets the alpha.
					if (isStartVisible)
                    {
                        isStartVisible = false;
                        HideItem();
                    }
                }
            }


            if (mStartVisibleAnim)
                UpdateVisibleAnim();
		}


        void ActivateItem(bool active)
        {
            mIsDetectionAllowed = active;
            // Disabling also turns off the Image component, so the item is not drawn.
            itemImege.enabled = active;
        }

		/// <summary>
		/// Compares only x and y; both z values are zeroed so depth does not add to the distance.
		/// </summary>
		bool IsWithinRangeOfUVLight(float range) {
			Vector3 worldPos = myTr.position;
			worldPos += newCenter;
			worldPos.z = 0;
			Vector3 mtr = uvLightTr.position;
			mtr.z = 0;
			float distance = (worldPos - mtr).magnitude;
			return (distance <= range);
		}

        public void SetExtractSubstanceMinigame(ExtractSubstanceMinigame component)
        {
            esMinigame = component;
        }

        public void Invisible()
        {
            Color newColor = itemImege.color;
            newColor.a = 0f;
            itemImege.color = newColor;
        }

        /// <summary>
        /// Changes only the alpha channel, keeping the image's existing RGB.
        /// </summary>
        public void SetAlphaByCurve(float curveTime)
        {
            float alpha = esMinigame.alphaOverTime.Evaluate(curveTime);
            Color newColor = itemImege.color;
            newColor.a = alpha;
            itemImege.color = newColor;
        }

         /// <summary>
         /// Set new center of item in percent relative to image
         /// </summary>
         /// <param name="pos"></param>
        public void SetNewCenter(Vector3 pos)
        {
            newCenter = pos;
        }

        /// <summary>
        /// Item size relative to original size
        /// </summary>
        /// <param name="percent"></param>
        public void SetNewSize(float percent)
        {


            // Both the item rect and the upper image rect get the same size, a percent of the
            // texture's pixel size. For example, a 256x128 texture at 50 becomes 128x64.
            RectTransform rt = this.GetComponent<RectTransform>();
            RectTransform rtUp = itemImageUp.GetComponent<RectTransform>();


            //Set size based on size of original picture
            float newWidth = itemImege.mainTexture.width / 100f * percent;
            float newHeight = itemImege.mainTexture.height / 100f * percent;

            rt.sizeDelta = new Vector2(newWidth, newHeight);
            rtUp.sizeDelta = new Vector2(newWidth, newHeight);
        }

        public void SetSizeKoef(float sx, float sy)
        {


            // Scales width and height independently. For example, a 256x128 texture with sx 0.5
            // and sy 2 becomes 128x256.
            RectTransform rt = this.GetComponent<RectTransform>();
            RectTransform rtUp = itemImageUp.GetComponent<RectTransform>();


            //Set size based on size of original picture
            float newWidth = itemImege.mainTexture.width * sx;
            float newHeight = itemImege.mainTexture.height * sy;

            rt.sizeDelta = new Vector2(newWidth, newHeight);
            rtUp.sizeDelta = new Vector2(newWidth, newHeight);
        }

        public void SetNewRotation(float angle)
        {
            //Rotate image ItemToFind NormalColor
            Quaternion rotation = transform.rotation;
            // Only the z angle is replaced on both images, keeping their x and y rotation; the
            // angle is also stored for RandomAngle.
            Vector3 euler = rotation.eulerAngles;
            euler.z = angle;
            rotation.eulerAngles = euler;
            transform.rotation = rotation;

            randomAngle = angle;


            //Rotate image GreenColorImage
            Quaternion rotationUp = itemImageUp.transform.rotation;
            Vector3 eulerUp = rotationUp.eulerAngles;
            eulerUp.z = angle;
            rotationUp.eulerAngles = eulerUp;
            itemImageUp.transform.rotation = rotationUp;

        }

        public void SetNewRandomRotation(float maxAngle)
        {
            // For example, a maxAngle of 60 gives an angle anywhere from -60 to 60 degrees.
            float newAngle = Random.Range(-maxAngle, maxAngle);
            SetNewRotation(newAngle);
        }

        public void SetImage (Sprite spriteForImage, Color color) {
            // Set Image for normal image
            itemImege.sprite = spriteForImage;
            itemImege.color = color;

            // Set Image for image with Green LUT
            itemImageUp.sprite = spriteForImage;
            itemImageUp.color = color;
        }

        void HideItem()
        {
            mStartVisibleAnim = false;
            timeCounterForVisibleAnim = 0;

			// Resets the alpha to the curve's start value, then tells any parent receiver that the
			// item was hidden; no receiver is required.
			float alpha = esMinigame.alphaOverTime.Evaluate(0f);
			Color newColor = itemImege.color;
			newColor.a = alpha;
			itemImege.color = newColor;

			SendMessageUpwards("HideVisibleItem", this, SendMessageOptions.DontRequireReceiver);

        }


        bool StartVisible()
        {
            // If the minigame refuses, no fade starts and isStartVisible stays false, so Update
            // asks again on the next frame while the light stays in range.
            bool result = esMinigame.StartVisibleItem(this);

            if (!result)
                return false;

            timeCounterForVisibleAnim = 0;
            mStartVisibleAnim = true;
			return true;
        }

        void UpdateVisibleAnim()
        {
            

            timeCounterForVisibleAnim += Time.deltaTime;

            float currentTime = timeCounterForVisibleAnim;

            // Normalised progress, clamped to 1. For example, with an analysisDuration of 2 s,
            // after 0.5 s the curve is read at 0.25.
            float curveCurrentTime = currentTime / esMinigame.analysisDuration;

            if (curveCurrentTime > 1f)
                curveCurrentTime = 1f;

            float alpha = esMinigame.alphaOverTime.Evaluate(curveCurrentTime);

            Color newColor = itemImege.color;
            newColor.a = alpha;
            itemImege.color = newColor;

            // When the fade ends, the timer resets and the item is marked found, which stops all
            // further detection in Update.
            if (timeCounterForVisibleAnim >= esMinigame.analysisDuration)
            {
                timeCounterForVisibleAnim = 0;
                mStartVisibleAnim = false;
                OnEndVisibleAnim();
            }
        }

        public void OnEndVisibleAnim()
        {
            isFound = true;
            // Switches the image to visibleMat before reporting the find to parent receivers.
            itemImege.material = visibleMat;
            SendMessageUpwards("itemIsFound", this, SendMessageOptions.DontRequireReceiver);
        }

        public void PlayEndAnim()
        {
            itemImageUpAnimator.Play("EndHidenObjAnim");
            // The coroutine is started by name, so the 0.3 passed here arrives as its delay
            // argument.
            StartCoroutine("StartFlashWithDelay", 0.3f);      
        }

        public IEnumerator StartFlashWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
			// The flash component starts working only when it is enabled here, after the delay.
			flashAnim.enabled = true;
		}
    }
}
