namespace BelsaZa
{
    using System.Collections;
    using System.Collections.Generic;
    using CoreEngine.Loader;
    using UIFX;
    using UnityEngine;

    /// <summary>
    /// View for booster selection panel.
    /// </summary>
    [GUI(typeof(BoosterSelectionPresenter))]
    public class BoosterSelectionView : GUIBaseView, IBoosterSelectionView
    {
        /// <summary>
        /// Animation used to highlight booster panel in tutorial.
        /// </summary>
        private const string TutorialAnimationName = "PulsingOutlineLegacy";
        
        /// <summary>
        /// Delay between each booster shine.
        /// </summary>
        private const float BoosterShineDelay = 5f;

        #region Inspector
        /// <summary>
        /// Reference to booster selection panel itself.
        /// </summary>
        [SerializeField]
        private GameObject mPanel;

        /// <summary>
        /// References to individual booster buttons.
        /// </summary>
        [SerializeField]
        private List<GameObject> mBoosters;

        /// <summary>
        /// Reference to booster panel animation component.
        /// </summary>
        [SerializeField]
        private Animation mRootAnimation;
        #endregion

        /// <summary>
        /// The current shine coroutine.
        /// </summary>
        private IEnumerator mShineCoroutine;

        /// <summary>
        /// Gets presenter for this view.
        /// </summary>
        private BoosterSelectionPresenter Presenter
        {
            get { return this.mPresenter as BoosterSelectionPresenter; }
        }

        /// <summary>
        /// Gets a value indicating whether this view should be root in the hierarchy.
        /// </summary>
        public override bool IsRoot
        {
            get { return true; }
        }

        #region Actions
        /// <summary>
        /// Starts the tutorial highlight animation.
        /// </summary>
        public void StartTutorialHighlight()
        {
            this.mPanel.GetComponent<Animation>().Play(BoosterSelectionView.TutorialAnimationName);
        }

        /// <summary>
        /// Stops the tutorial highlight animation.
        /// </summary>
        public void StopTutorialHighlight()
        {
            // Lets the looping highlight finish its current cycle and stop, instead of cutting it
            // off.
            this.mPanel.GetComponent<Animation>()[BoosterSelectionView.TutorialAnimationName].wrapMode = UnityEngine.WrapMode.Once;
        }

        /// <summary>
        /// Gets position of the specified resource.
        /// </summary>
        /// <param name="resType">Type of resource.</param>
        /// <returns>World space vector of the resource.</returns>
        public Vector3 GetResourcePosition(ResourceType resType)
        {
            return this.Presenter.GetResourcePosition(resType);
        }

        /// <summary>
        /// Activates or deactivates the booster selection panel.
        /// </summary>
        /// <param name="active">If set to <c>true</c>, panel is activated, otherwise it's deactivated.</param>
        public void SetPanelActive(bool active)
        {
            this.mPanel.SetActive(active);
        }

        /// <summary>
        /// Gets the game object of the specified booster.
        /// </summary>
        /// <param name="index">Index of the booster.</param>
        /// <returns>Booster game object reference.</returns>
        public GameObject GetBooster(int index)
        {
            // Out-of-range or empty slots fall back to index 0 with a logged error; a negative
            // index is not caught.
            if (index >= this.mBoosters.Count || this.mBoosters[index] == null)
            {
                TaldavexSingleton.Context.Logger.Error("No booster found for index " + index + ". Using index 0 as default.");
                index = 0;
            }

            return this.mBoosters[index];
        }

        /// <summary>
        /// Initializes the boosters.
        /// </summary>
        /// <param name="values">Costs and modifier values for the boosters, grouped by booster type.</param>
        public void InitializeBoosters(Dictionary<BoosterType, int> values)
        {
            foreach (GameObject booster in this.mBoosters)
            {
                BoosterResource br = booster.GetComponent<BoosterResource>();
                // Every booster type in the list must have a cost entry or the lookup throws.
                br.Initialize(values[br.bType]);
            }

            // Shine starts only after loading fades out; StartShine unsubscribes itself.
            LoadingController.EndFadeEvent += this.StartShine;
        }

        /// <summary>
        /// Plays the activation animation of the strategic booster.
        /// This method was used to start pulsing of Random tactic booster only when its in view 
        /// </summary>
        public void CheckBoosterActivation()
        {
            foreach (GameObject booster in this.mBoosters)
            {
                BoosterResource br = booster.GetComponent<BoosterResource>();
                if (br.bType == BoosterType.RandomTactic)
                {
                    br.PlayActivationAnim();
                }
            }
        }
        #endregion

        /// <summary>
        /// Starts shining coroutine after delay.
        /// </summary>
        private void StartShine()
        {
            LoadingController.EndFadeEvent -= this.StartShine;
            this.mShineCoroutine = this.Shine();
            this.StartCoroutine(this.mShineCoroutine);
        }

        /// <summary>
        /// Shining coroutine.
        /// </summary>
        /// <returns>Coroutine enumerator.</returns>
        private IEnumerator Shine()
        {
            // Replays the one-shot root animation every 5 seconds until the coroutine is stopped.
            while (true)
            {
                //Wrapmode of the animation is set "ONESHOT"
                this.mRootAnimation.Play();
                yield return new WaitForSeconds(BoosterSelectionView.BoosterShineDelay);
            }
        }

        /// <summary>
        /// Call to ensure that the object will destroy himself correctly.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Without a coroutine the fade never fired, so the pending subscription is removed
            // instead.
            if (this.mShineCoroutine != null)
            {
                this.StopCoroutine(mShineCoroutine);
            }
            else
            {
                LoadingController.EndFadeEvent -= this.StartShine;
            }

            this.mShineCoroutine = null;
        }
    }
}
