/*
 * Plays the time-attack intro sound and animation. When the intro animation ends, it waits 0.2
 * seconds before asking the presenter to close.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
	[GUI(typeof(TimeAttackIntroPresenter))]
	public class TimeAttackIntroView : GUIBaseView, ITimeAttackIntroView
	{
		[SerializeField] private ActionAnimEnd mIntro;
		[SerializeField] private Text mTimeLimitLabel;
		[SerializeField] private Animator mAnimator;


		public TimeAttackIntroView()
		{
		}

		TimeAttackIntroPresenter Presenter { get { return mPresenter as TimeAttackIntroPresenter; } }

		public void Initialize()
		{
			MasterAudio.PlaySoundAndForget("Time_Attack");
			mIntro.OnAnimEnd += OnIntroEnding;
			mAnimator.SetBool("PlayIntro", true);
		}

		public void OnIntroEnding()
		{
			// MonoBehaviour.Invoke calls the private Close method by name after the delay.
			Invoke("Close", 0.2f);
		}

		public void SetTimeLabel(float value)
		{
			// The value is floored before printing, so 29.7 shows as 29.
			mTimeLimitLabel.text = Mathf.FloorToInt(value).ToString();
		}

		void Close()
		{
			Presenter.Close();
		}
	}
}
