/*
 * Marker state for an unlocked case. It layers a download sub-state machine, select and deselect
 * animations, and a current-case image swap on top of the shared base. EnterState picks the
 * current or non-current image set, then maps the model's DownloadProgress to one of four reused
 * CaseDownloadState objects through ChangeDownloadState. Select and OnDeselect play clips on the
 * marker node. Each animation end there runs ChangeStateAfterAnim, which clears the selected
 * images and reapplies the download state. Progress updates are ignored while a deselect is
 * flagged as playing.
 */
using BelsaZa;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Animation = UnityEngine.Animation;


/// <summary>
/// Defines an unlocked Case
/// </summary>
public class WorldmapMarkerUnlocked : WorldmapMarkerState {
	/// <summary>
	/// Played when the download state moves from downloading to downloaded.
	/// </summary>
	private const string BloodAnimName = "MarkerBlood";
	
    // Game Objects
	[SerializeField] private GameObject mMasteredIcon;
    [SerializeField] private GameObject mStarIcon;
    [SerializeField] private Text mStarCount;
    [SerializeField] private GameObject mBloodBase;
    /// <summary>
    /// There are two image sets, non-current and current. SetCurrentMarkerGameObjects hides one set
    /// and exposes the other through the four properties below.
    /// </summary>
    [SerializeField] private Image mNotDownloaded;
	[SerializeField] private Image mNotDownloadedSelected;
	[SerializeField] private Image mDownloaded;
	[SerializeField] private Image mDownloadedSelected;
	[SerializeField] private Image mNotDownloadedCurrent;
	[SerializeField] private Image mNotDownloadedSelectedCurrent;
	[SerializeField] private Image mDownloadedCurrent;
	[SerializeField] private Image mDownloadedSelectedCurrent;
	public Image DownloadError;
	public Image DownloadErrorSelected;
	public Image Downloading;
    public Image DownloadingSelected;
	
	// Game objects exposed for the current or non current marker variant
	public GameObject NotDownloadedObj { get; private set; }
    public GameObject NotDownloadedSelectedObj { get; private set; }
    public GameObject DownloadedObj { get; private set; }
    public GameObject DownloadedSelectedObj { get; private set; }

	// Variables
	private bool mIsSelected;
	/// <summary>
	/// Set by OnDeselect and cleared by the next animation end, which may come from any clip on the
	/// marker node.
	/// </summary>
	private bool mDeselectAnimPlaying;
    public bool IsSelected { get { return mIsSelected; }}

    // Download States
    private readonly CaseNotDownloadedState NotDownloadedState = new CaseNotDownloadedState();
    private readonly CaseDownloadingState DownloadingState = new CaseDownloadingState();
	private readonly CaseDownloadErrorState DownloadErrorState = new CaseDownloadErrorState();
	private readonly CaseDownloadedState DownloadedState = new CaseDownloadedState();
    /// <summary>
    /// Starts as the null state, whose LeaveState does nothing because it has never been entered.
    /// </summary>
    private CaseDownloadState mDownloadState = new CaseDownloadNullState();

    #region Methods
    public override void EnterState(IWorldmapMarkerView view) {
        base.EnterState(view);

        // This must come before the download state is applied, because that state activates
        // whichever objects the four properties point to.
        SetCurrentMarkerGameObjects();
		// Activate the case number label
		mCaseNumber.gameObject.SetActive(true);
		mStarCount.text = string.Format("{0}/{1}", view.Model.StarCount, view.Model.StarTotal);
        OnDownloadProgressChanged(view.Model.DownloadProgress);

        // Every animation end on the marker node while this state is shown, including the select
        // and deselect animations, resets the selected images and reapplies the download state.
        mView.MarkerNode.GetComponent<ActionAnimEnd>().OnAnimEnd -= ChangeStateAfterAnim;
        // Removing the handler first keeps a re-entered state from subscribing twice.
        mView.MarkerNode.GetComponent<ActionAnimEnd>().OnAnimEnd += ChangeStateAfterAnim;

        if (view.Model.Mastered) {
            SetAsMastered();
        }

    }

    public override void OnClick() {
        // Reacts only when the view reports Closable; the view is notified even when the marker is
        // already selected.
        if (gameObject.activeSelf && mView != null && mView.Closable) {
			// skip select if the marker is already selected
			if (!mIsSelected) {
				Select();
			}
			mView.OnClicked();
        }
    }

	public override void Select() {
        // Enable/disable selected icons
		if (mView.Model.DownloadProgress > 0f && mView.Model.DownloadProgress < 1f) {
			DownloadingSelected.gameObject.SetActive(true);
		}
        if (!(mView.Model.DownloadProgress >= 1f)) {
            NotDownloadedSelectedObj.SetActive(true);
        } else {
            DownloadedSelectedObj.SetActive(true);
        }
        NotDownloadedObj.SetActive(false);
        DownloadedObj.SetActive(false);
		
		// The download state is not changed here, so its LeaveState still hides these selected
		// images later.
		mIsSelected = true;
		PlayAnim(mView.MarkerNode.GetComponent<Animation>(), CaseDownloadState.SelectAnimName);
	}

	public override void OnDeselect() {
		mIsSelected = false;
		mDeselectAnimPlaying = true;
		PlayAnim(mView.MarkerNode.GetComponent<Animation>(), CaseDownloadState.DeselectAnimName, true);
	}

	public override void SetAsMastered() {
        mMasteredIcon.SetActive(true);
        mStarIcon.SetActive(false);
    }

    /// <summary>
    /// Changes the state of the current downloading case
    /// </summary>
    /// <param name="state">New download state</param>
    public void ChangeDownloadState(CaseDownloadState state) {
        // Leaving first hides all eight download images, so the entering state only turns on its
        // own. Re-entering the same state refreshes it for the current selection.
        mDownloadState.LeaveState();
        mDownloadState = state;
        mDownloadState.EnterState(this);
    }

	/// <summary>
	/// Change states after the animation ends
	/// </summary>
	private void ChangeStateAfterAnim() {
		if (!gameObject.activeSelf) {
			mDeselectAnimPlaying = false;
			return;
		}
		DownloadErrorSelected.gameObject.SetActive(false);
	    DownloadingSelected.gameObject.SetActive(false);
	    DownloadedSelectedObj.SetActive(false);
	    NotDownloadedSelectedObj.SetActive(false);
		mDeselectAnimPlaying = false;
        // Re-entering reads IsSelected, so after a select animation the selected variant comes
        // back, and after a deselect the plain one does.
        OnDownloadProgressChanged(mView.Model.DownloadProgress);
	}

    public override void OnDownloadProgressChanged(float progress) {
		// Do not do any changes when the animation is playing
		if (mDeselectAnimPlaying) {
			return;
		}
		
        base.OnDownloadProgressChanged(progress);
        // Negative values also count as not downloaded and values above 1 as downloaded. NaN fails
        // both comparisons, so it reaches the IsNaN branch.
        if (progress <= 0) {
            ChangeDownloadState(NotDownloadedState);
        } else if (progress < 1) {
            ChangeDownloadState(DownloadingState);
        } else if (float.IsNaN(progress)) {
			ChangeDownloadState(DownloadErrorState);
		} else {
            mBloodBase.SetActive(true);
            // mDownloadState still holds the previous state here, so the blood clip plays only
            // when a download finishes live, not when an already downloaded case is entered.
            if (mDownloadState == DownloadingState) {
                PlayAnim(mView.MarkerNode.GetComponent<Animation>(), BloodAnimName);    
            }
            ChangeDownloadState(DownloadedState);
        }
    }

	public override void OnCurrentChanged(bool isCurrent) {
        // The image set is swapped first, so the reapplied download state lights the variant that
        // matches the new current flag.
        SetCurrentMarkerGameObjects();
		OnDownloadProgressChanged(mView.Model.DownloadProgress);
		base.OnCurrentChanged(isCurrent);
	}

	/// <summary>
	/// Sets the game objects references based ono if the current 
	/// case is the same or not
	/// </summary>
	private void SetCurrentMarkerGameObjects() {
		// Only the set that is not chosen is deactivated here; the chosen set's visibility is left
		// to the download state.
		if(mView.Model.Current == true){
			// Disable non current case markers
			mNotDownloaded.gameObject.SetActive(false);
            mNotDownloadedSelected.gameObject.SetActive(false);
            mDownloaded.gameObject.SetActive(false);
            mDownloadedSelected.gameObject.SetActive(false);

			NotDownloadedObj = mNotDownloadedCurrent.gameObject;
            NotDownloadedSelectedObj = mNotDownloadedSelectedCurrent.gameObject;
            DownloadedObj = mDownloadedCurrent.gameObject;
            DownloadedSelectedObj = mDownloadedSelectedCurrent.gameObject;
		} else {
			// Disable current case markers
			mNotDownloadedCurrent.gameObject.SetActive(false);
            mNotDownloadedSelectedCurrent.gameObject.SetActive(false);
            mDownloadedCurrent.gameObject.SetActive(false);
            mDownloadedSelectedCurrent.gameObject.SetActive(false);

			NotDownloadedObj = mNotDownloaded.gameObject;
			NotDownloadedSelectedObj = mNotDownloadedSelected.gameObject;
			DownloadedObj = mDownloaded.gameObject;
			DownloadedSelectedObj = mDownloadedSelected.gameObject;
        }
	}
	#endregion
}
