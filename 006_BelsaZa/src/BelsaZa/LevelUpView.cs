/*
 * Shows the level-up popup. Initialize writes the level, plays the show and slide-in clips, and
 * starts two coroutines: one keeps enabling the energy icon flash, and the other launches the
 * energy fly-to effect and then grants energy. Closing goes through one guarded path that plays
 * both clips backwards and closes the GUI half a second later. The energy actually granted is
 * computed from the player's current energy and regen cap, not from the configured amount the
 * effect shows.
 */
using System.Collections;
using Taldavex;
using Taldavex.Data;
using CoreEngine;
using CoreEngine.Social;
using CoreEngine.UI;
using SaveData;
using CoreEngine.Trackable;
using UIFX;
using UnityEngine;
using UnityEngine.UI;

namespace BelsaZa
{
	[GUI(typeof(LevelUpPresenter))]
	public class LevelUpView : GUIBaseView, ILevelUpView
	{
		[SerializeField]
		private Text mLevelNumber;
		[SerializeField]
		private Animation mApparitionAnimator;
		[SerializeField]
		private Animation mSlideInAnimator;
		[SerializeField]
		private GameObject mEnergyIcon;
		[SerializeField]
		private Animator mShareButtonAnimator;
		[SerializeField]
		private Flash mEnergyIconFlash;

		/// <summary>
		/// Speeds multiply each clip's normal rate; the negative value plays ShowLevelUp backwards
		/// at five times speed when hiding.
		/// </summary>
		private const float ApparitionAnimSpeed = 3f;
		private const float DisparitionAnimSpeed = -5f;
		private const float SlideAnimSpeed = 1.5f;

		private int mUserLevel;
		private Vector3 mAnimDestination;
		private bool mIsClosing;

		private LevelUpPresenter Presenter
		{
			get { return mPresenter as LevelUpPresenter; }
		}

		private void PlayShowAnim()
		{
			mApparitionAnimator["ShowLevelUp"].speed = ApparitionAnimSpeed;
			mApparitionAnimator.Play();

			mSlideInAnimator["LevelUpCharacterSlideIn"].speed = SlideAnimSpeed;
			mSlideInAnimator.Play("LevelUpCharacterSlideIn");
		}

		private void PlayHideAnim()
		{
			mShareButtonAnimator.enabled = false;
			// Starting at the clip's end with a negative speed makes the reverse playback run
			// through the whole clip, from fully shown back to hidden.
			mApparitionAnimator["ShowLevelUp"].time = mApparitionAnimator["ShowLevelUp"].length;
			mApparitionAnimator["ShowLevelUp"].speed = DisparitionAnimSpeed;
			mApparitionAnimator.Play("ShowLevelUp");

			mSlideInAnimator["LevelUpCharacterSlideIn"].time = mSlideInAnimator["LevelUpCharacterSlideIn"].length;
			mSlideInAnimator["LevelUpCharacterSlideIn"].speed = -SlideAnimSpeed;
			mSlideInAnimator.Play("LevelUpCharacterSlideIn");
		}

		public void Initialize(int userLevel, Vector3 animDestination)
		{
			GetComponent<ShareDeactivator>().ForceDeactivation();
			mUserLevel = userLevel;
			mAnimDestination = animDestination;

			mLevelNumber.text = mUserLevel.ToString();
			PlayShowAnim();
			StartCoroutine(EnableFlash());
			// Both coroutines run on this view, so they stop when its object is destroyed or
			// deactivated.
			StartCoroutine(GiveEnergy());
		}

		private IEnumerator EnableFlash()
		{
			yield return new WaitForSeconds(2f);
			// Loops until the coroutine is stopped, setting the flash enabled again every 3
			// seconds after an initial 2-second delay.
			while(true)
			{
				mEnergyIconFlash.enabled = true;
				yield return new WaitForSeconds(3f);
			}
		}

		public void OnCloseClicked()
		{
			// Guards against repeated clicks, since a second Close would start another close
			// sequence and call CloseGui twice.
			if(!mIsClosing)
			{
				mIsClosing = true;
				Close();
			}
		}

		public void OnShareClicked()
		{
			if(mIsClosing) return;

			OnCloseClicked();
		}

		private void OnShareResult(SocialResult result)
		{
			bool resultOk = string.IsNullOrEmpty(result.Error);
			if(resultOk)
			{
				TaldavexSingleton.Context.CurrentUser.Get().GetMetricsData().NumberOfFacebookShare.Value++;
			}
		}

		private void Close()
		{
			StartCoroutine(PlayCloseSequence());
		}

		private static IEnumerator DelayedEnergyGain()
		{
			yield return new WaitForSeconds(.5f);
			ResourcesHelper.GiveResource(ResourceType.Energy, EnergyGainOnLevelUp(), false, true);
		}

		private static int EnergyGainOnLevelUp()
		{
			UserData data = TaldavexSingleton.Context.CurrentUser.Get();
			int missingAmount = data.Energy.RegenCap.Get() - data.Energy.Value;
			int energyCap = data.Energy.RegenCap.Get();

			int amount = System.Math.Min(energyCap, missingAmount);
			if(amount < 0) amount = 0;

			return amount;
		}

		private IEnumerator GiveEnergy()
		{
			yield return new WaitForSeconds(1f);

			ResourceTranslationFXGenerator.LaunchAnimationSequence(
				ResourceType.Energy,
				SwrveConfig.Get<XpLevelConfig>().EnergyGainOnLevelUp,
				mEnergyIcon.transform.position,
				mAnimDestination,
				null,
				true,
				null,
				null,
				mEnergyIcon.GetComponent<Image>().sprite,
				null);

			// Started through CoroutineHelper rather than on this view, unlike the other
			// coroutines here, so the grant half a second later is not run by this view.
			CoreEngine.CoroutineHelper.StartCoroutine(DelayedEnergyGain());
		}

		private IEnumerator PlayCloseSequence()
		{
			PlayHideAnim();
			// Half a second lets the reversed clips play before the GUI is closed.
			yield return new WaitForSeconds(.5f);
			CloseGui();
		}
	}
}
