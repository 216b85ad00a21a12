/*
 * Drives a minigame score screen. Initialize fills in the clue name and sprite, shows either the
 * black or the white element set, and parks the object on the "Invisible" layer. The SwapLayer
 * coroutine then reveals the star particles and energy icon and moves the object to the "UI"
 * layer. Both buttons hand off to the presenter's Close. The presenter must be attached before
 * Initialize, since IsVignette and ReplacementTitle are read from it.
 */
namespace BelsaZa
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;
	using System;

	[GUI(typeof(ScoreScreen_MinigamePresenter))]
	public class ScoreScreen_MinigameView : GUIBaseView, IScoreScreen_MinigameView
	{
		private const string MinigameLocation = "Minigame";			

		[SerializeField]
		private GameObject mEnergyTextDummy;

		public GameObject EnergyTextDummy
		{
			get { return mEnergyTextDummy; }
		}

		[SerializeField]
		private Text       mClueName;
		[SerializeField]
		private Image      mClue;
		[SerializeField]
		private Text       mSocialCoinText;
		[SerializeField]
		private Button     mCloseButton;
		[SerializeField]
		private Button     mShareButton;
		[SerializeField]
		private GameObject mStarParticles;
		[SerializeField]
		private GameObject mEnergyIcon;

		[SerializeField]
		private List<GameObject> mWhiteElements = new List<GameObject>();
		[SerializeField]
		private List<GameObject> mBlackElements = new List<GameObject>();

		private ScoreScreen_MinigamePresenter Presenter
		{
			get { return this.mPresenter as ScoreScreen_MinigamePresenter; }
		}

		public override void OnDestroy()
		{
			// Leaves an empty delegate instead of null, so the context can still invoke the
			// callback after this view is gone.
			TaldavexSingleton.Context.OnUserResetCanceled = delegate () {};
			base.OnDestroy();
		}

		public string ClueName
		{
			set { mClueName.text = value; }
			get { return mClueName.text; }
		}

		public Sprite ClueSprite
		{
			set
			{
				// A null sprite is ignored and the previous sprite stays.
				if (value != null)
				{
					mClue.sprite = value;
					mClue.type   = Image.Type.Simple;
					// Vignette clues are pinned to the bottom-left corner: pivot and both anchors
					// at (0,0) with no offset.
					if (this.Presenter.IsVignette)
					{
						RectTransform rectTransform = mClue.GetComponent<RectTransform>();
						rectTransform.pivot = new Vector2(0, 0);
						rectTransform.anchorMax = new Vector2(0, 0);
						rectTransform.anchorMin = new Vector2(0, 0);
						rectTransform.anchoredPosition = new Vector2(0, 0);
					}
				}
			}
			get { return mClue.sprite; }
		}

		public void Initialize(string clueName, Sprite clueSprite, bool isBlack)
		{
			gameObject.layer = LayerMask.NameToLayer("Invisible");
			NavigationController.CurrentLocation = MinigameLocation;
			ClueName = clueName;
			ClueSprite = clueSprite;
			mBlackElements.ForEach(e => e.SetActive(isBlack));
			mWhiteElements.ForEach(e => e.SetActive(!isBlack));
			// The object stays invisible until the coroutine swaps its layer.
			StartCoroutine(SwapLayer());
			if (!string.IsNullOrEmpty(this.Presenter.ReplacementTitle))
			{
				this.SetTitle(this.Presenter.ReplacementTitle);
			}			
		}

		private void SetTitle(string titleText)
		{
			// Finds the title by hierarchy path: share button's parent, then "Bande Titre", then
			// "Title". Disabling the Localizer keeps it from overwriting the replacement text.
			Transform mContainer = mShareButton.GetComponent<Transform>().parent;
			Transform mTitleBande = mContainer.FindChild("Bande Titre");
			Transform mTitle = mTitleBande.FindChild("Title");
			Localizer mLocalizer = mTitle.GetComponent<Localizer>();
			mLocalizer.enabled = false;
			Text mText = mTitle.GetComponent<Text>();
			mText.text = titleText;
		}

		private IEnumerator SwapLayer()
		{
			// Waits three end-of-frames plus a zero-second wait before revealing anything.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(0);
			mStarParticles.SetActive(true);
			mEnergyIcon.SetActive(true);
			gameObject.layer = LayerMask.NameToLayer("UI");
		}

		public void OnCloseClicked()
		{
			// Both buttons are disabled first, so a second click cannot call Close again.
			mCloseButton.enabled = false;
			mShareButton.enabled = false;
			this.mEnergyTextDummy.SetActive(false);
			this.Presenter.Close();
		}

		public void OnShareClicked()
		{	
			mShareButton.enabled = false;
			mCloseButton.enabled = false;
			this.Presenter.Close();
		}
	}
}
