/*
 * Root view that holds the countdown Animation; it stores the clip name pushed by
 * WhiteCountdownPresenter and reports that clip's length.
 */
using UnityEngine;

namespace BelsaZa
{
    [GUIAttribute(typeof(WhiteCountdownPresenter))]
    public class WhiteCountdownView : GUIBaseView, IWhiteCountdownView
    {
        [SerializeField]
        private Animation mCountdownAnimation;

        /// <summary>
        /// Set by the presenter on connection; AnimationLength needs a name that matches a clip on
        /// mCountdownAnimation, otherwise GetClip yields null and reading .length throws.
        /// </summary>
        private string _countdownAnimationName = string.Empty;

        private WhiteCountdownPresenter Presenter
        {
            get
            {
                return mPresenter as WhiteCountdownPresenter;
            }
        }

        public float AnimationLength
        {
            get
            {
                return mCountdownAnimation.GetClip(CountdownAnimationName).length;
            }
        }

        public string CountdownAnimationName
        {
            get
            {
                return _countdownAnimationName;
            }
            set 
            {
                _countdownAnimationName = value;
            }
        }

        public override bool IsRoot
        {
            get { return true; }
        }
    }
}
