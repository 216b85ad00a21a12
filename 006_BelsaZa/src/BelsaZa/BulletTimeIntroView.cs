/*
 * Plays the bullet-time intro. GUI input is locked while the booster animation runs, and the
 * animation's completion callback unlocks it and closes the presenter.
 */
namespace BelsaZa
{
	using UnityEngine;
	using UnityEngine.UI;
    using DarkTonic.MasterAudio;

    [GUIAttribute(typeof(BulletTimeIntroPresenter))]
	public class BulletTimeIntroView : GUIBaseView, IBulletTimeIntroView
	{
        #region Serialized Private Variables

        // The gameObject which holds all the elements to animate at the beginning of the bullet time phase
        [SerializeField]
        private BulletTimeBoosterGUI mIntro;

        #endregion Serialized Private Variables

        #region Properties

        private BulletTimeIntroPresenter Presenter { get { return mPresenter as BulletTimeIntroPresenter; } }
        public override bool IsRoot { get { return true; } }

		#endregion Properties

        #region Public Methods

        public void StartSequence
        (
        )
		{
			LockInputManager.DisableGUIInput();
			// StopSequence is passed in as the completion callback, so GUI input stays disabled
			// until the booster sequence finishes.
			mIntro.BulletTimeSequence( StopSequence );
			MasterAudio.PlaySoundAndForget( "Boost_BT_Start" );
        }

        public void StopSequence
        (
        )
        {
            LockInputManager.EnableGUIInput();
            // Input is re-enabled before closing, so the screen is not left with GUI input locked
            // once the intro goes away.
            Presenter.Close();
            MasterAudio.PlaySoundAndForget( "Boost_BT_Stop" );
        }

        #endregion Public Methods
    }
}
