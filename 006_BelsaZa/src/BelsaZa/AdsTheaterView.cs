/*
 * World-map ad theater widget with two states: the enabled state shows mEnabledState, and the
 * disabled state hides it. The model switches between them through UpdateStatus. Clicks go to the
 * current state, and only the enabled state launches an ad, after asking the presenter whether it
 * can. Each frame, every active halo's alpha is copied into its material's _Cutoff value.
 */
namespace BelsaZa
{
    using Taldavex.Promise;
    using UnityEngine;
    using UnityEngine.UI;

    [GUI(typeof(AdsTheaterPresenter))]
    [MockModel(typeof(MockAdsTheaterModel))]
    public class AdsTheaterView : GUIBaseView, IAdsTheaterView
    {
        // State use
        private BaseState mCurrentState;

        // Inspector
        [SerializeField]
        private Image mHaloLeft;

        [SerializeField]
        private Image mHaloRight;

        [SerializeField]
        private Material mMaterial;

        [SerializeField]
        private GameObject[] mLefts;

        [SerializeField]
        private GameObject[] mRights;

        [SerializeField]
        public GameObject mEnabledState;

        /// <summary>
        /// States are compared by reference, and EnableTheater and DisableTheater build a new state
        /// on every call, so each status update runs the old state's exit and the new state's enter
        /// again.
        /// </summary>
        protected void ChangeState(BaseState state)
        {
            if (mCurrentState == state)
            {
                return;
            }

            if (mCurrentState != null)
            {
                mCurrentState.OnExitState();
            }

            mCurrentState = state;
            mCurrentState.OnEnterState();
        }

        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }

        private AdsTheaterPresenter Presenter
        {
            get { return mPresenter as AdsTheaterPresenter; }
        }

        // Helper methods
        public static IPromise<AdsTheaterView> LoadView(Transform transf, WorldMapController controller)
        {
            // The side is chosen by whether the anchor transform's name contains "Left"; the check
            // is case-sensitive.
            AdsTheaterModel model = new AdsTheaterModel(controller, transf.name.Contains("Left"));
            GUIManager.ShowDescription desc = new GUIManager.ShowDescription
            {
                model = model
            };

            // Once shown, the view is parented under the anchor and placed at its local origin.
            return GUIManager.ShowUI<AdsTheaterView>(desc).Then((view) =>
            {
                view.transform.SetParent(transf);
                view.transform.localPosition = Vector3.zero;
            });
        }

        public void Initialize(bool enableLeft)
        {
            // Each halo gets its own copy of the material, so the per-frame _Cutoff writes affect
            // only this view and not the shared mMaterial asset.
            mHaloLeft.material = new Material(mMaterial);
            mHaloRight.material = new Material(mMaterial);
            // The theater starts disabled with one side picked, then asks the model for its
            // status, which may switch it to enabled.
            DisableTheater();
            DisableLeftOrRight(enableLeft);
            UpdateStatus();
        }

        private void DisableLeftOrRight(bool enableLeft)
        {
            // Right-side objects are shown when enableLeft is false and left-side objects when it
            // is true, so only one side is visible.
            foreach (GameObject obj in mRights)
            {
                obj.gameObject.SetActive(!enableLeft);
            }

            foreach (GameObject obj in mLefts)
            {
                obj.gameObject.SetActive(enableLeft);
            }
        }

        private void Update()
        {
            if (mHaloLeft.IsActive())
            {
                mHaloLeft.material.SetFloat("_Cutoff", mHaloLeft.color.a);
            }

            if (mHaloRight.IsActive())
            {
                mHaloRight.material.SetFloat("_Cutoff", mHaloRight.color.a);
            }
        }

        // Other Stuffs
        public void EnableTheater()
        {
            ChangeState(new EnabledState(this));
        }

        public void DisableTheater()
        {
            ChangeState(new DisabledState(this));
        }

        public void OnClick()
        {
            // Relies on Initialize having set a state; before that mCurrentState is null.
            mCurrentState.OnClick();
        }

        public void LaunchAds()
        {
            Presenter.LaunchAd();
        }

        public void UpdateStatus()
        {
            Presenter.UpdateStatus();
        }

        // State declaration
        protected class BaseState
        {
            protected AdsTheaterView mOwner;

            public BaseState(AdsTheaterView owner)
            {
                mOwner = owner;
            }

            public virtual void OnEnterState()
            {
            }

            public virtual void OnUpdate()
            {
            }

            public virtual void OnExitState()
            {
            }

            public virtual void OnClick()
            {
            }
        }

        protected class EnabledState : BaseState
        {
            public EnabledState(AdsTheaterView owner) : base(owner)
            {
            }

            public override void OnEnterState()
            {
                mOwner.mEnabledState.SetActive(true);
            }

            public override void OnClick()
            {
                base.OnClick();

                // Ad availability and the controller's popup permission are checked again at click
                // time before the ad is launched.
                if (mOwner.Presenter.CanShowAds())
                {
                    mOwner.LaunchAds();
                }
            }
        }

        protected class DisabledState : BaseState
        {
            public DisabledState(AdsTheaterView owner) : base(owner)
            {
            }

            public override void OnEnterState()
            {
                mOwner.mEnabledState.SetActive(false);
            }
        }

        private class TransitionState : BaseState
        {
            public TransitionState(AdsTheaterView owner) : base(owner)
            {
            }
        }
    }
}
