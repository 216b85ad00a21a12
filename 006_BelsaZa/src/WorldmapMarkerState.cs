using BelsaZa;
using UnityEngine;
using UnityEngine.UI;
using Animation = UnityEngine.Animation;


/// <summary>
/// The base class for the worldmap marker states. This class contains 
/// all values and functions that will be common to every state.
/// </summary>
public abstract class WorldmapMarkerState : MonoBehaviour, IWorldmapMarkerState {
	#region Variables
	// Constants
	
	private const float HiddenThreshold = 0.95f;
	/// <summary>
	/// Played reversed as a looping idle once the arrow's intro animation ends.
	/// </summary>
	private const string ArrowIdleAnimName = "CurrentCaseArrow";

	// Serialized in unity
	[SerializeField] protected Text mCaseNumber;			// Num of the case displayed on the marker
	[SerializeField] protected Image mShadow;				// The shadow that appears under the case marker
	[SerializeField] private GameObject[] mHiddenOnZoomOut;	// Game objects that are enabled/disabled on zoom out
	[SerializeField] private GameObject mCurrentCaseIcon;	// Gameobject of the little arrow indicator of current

    // Variables
    protected IWorldmapMarkerView mView;
	
	#endregion

	#region Methods
	/// <summary>
	/// Order matters: the view must be set before anything reads mView, and the case number is
	/// written before it is shown.
	/// </summary>
	public virtual void EnterState(IWorldmapMarkerView view) {
		mView = view;
		mCaseNumber.text = view.Model.Number.ToString();
		mCaseNumber.gameObject.SetActive(true);
		mShadow.gameObject.SetActive(true);
		gameObject.SetActive(true);

		// Register the on animation end function to be 
		// called when the little arrow is done animation
		mCurrentCaseIcon.GetComponent<ActionAnimEnd>().OnAnimEnd += PlayIdleArrowAnimation;
		
		// Applies the current-case arrow immediately, because the change event only reports later
		// changes.
		if(view.Model.Current) {
			OnCurrentChanged(true);
		}
	}

    public virtual void LeaveState(IWorldmapMarkerView view) {
		gameObject.SetActive(false);
	}
    public virtual void OnClick() { }
	public virtual void OnDeselect() { }
	public virtual void Select() { }
	public virtual void SetAsMastered() { }
	public virtual void OnDownloadProgressChanged(float progress) { }

	public virtual void SetTranstion(IWorldmapMarkerView view, WorldmapMarkerState previousState, WorldmapMarkerState nextState, Animation anim) { }

	/// <summary>
	/// Zoom below 0.95 hides the detail objects and switches the photo view; for example, 0.94
	/// hides them and 0.95 shows them. Null entries in the array are skipped.
	/// </summary>
	public virtual void OnZoomChanged(float zoomPower) {
		// check if we should disable/enable visible game objects
		var visibilityChanged = zoomPower < HiddenThreshold;
		for (var i = 0; i < mHiddenOnZoomOut.Length; i++) {
			if (mHiddenOnZoomOut[i] != null) {
				mHiddenOnZoomOut[i].SetActive(!visibilityChanged);	
			}
		}

		// Also check if the photo canvas needs to be activated/deactivated
		mView.ChangePhotoVisibility(visibilityChanged);
	}

	public virtual void OnCurrentChanged(bool isCurrent) {
		mCurrentCaseIcon.SetActive(isCurrent);
	}

	/// <summary>
	/// Unsubscribes first so the idle clip's own end does not trigger this again.
	/// </summary>
	public void PlayIdleArrowAnimation() {
		mCurrentCaseIcon.GetComponent<ActionAnimEnd>().OnAnimEnd -= PlayIdleArrowAnimation;
		if (mCurrentCaseIcon.GetComponent<Animation>().GetClip(ArrowIdleAnimName) != null) {
			PlayAnim(mCurrentCaseIcon.GetComponent<Animation>(), ArrowIdleAnimName, true);
		}
	}
	
	/// <summary>
	/// Plays the specified animation in the animation component. If reverse is true,
	/// it plays the animation backwards
	/// </summary>
	public void PlayAnim(Animation anim, string animName, bool reverse = false) {
		// A missing clip is logged and skipped rather than throwing on the indexer below.
		if (anim.GetClip(animName) == null) {
		    Debug.LogError("Animation with name " + animName + " not found!");
		    return;
		}
        
		if (reverse) {
		    // Reverse playback starts at the clip's end with negative speed.
		    anim[animName].speed = -1;
		    anim[animName].time = anim[animName].length;
		} else {
		    anim[animName].speed = 1;
		    anim[animName].time = 0;
		}
		anim.Play(animName);
	}
	#endregion
}
