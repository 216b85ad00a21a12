/*
 * Shows a limited-time promotion badge. SetupAndShow activates it at zero scale, restores the
 * scale a frame later, and starts the timer from the starter pack if that pack is active, or
 * otherwise from the dynamic deal. Update hides and deactivates the badge when the timer ends or
 * when neither offer is available. Releasing a press on a visible badge opens the limited-time
 * offer popup.
 */
using StateMachine;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToDoPromotion : MonoBehaviour,
	IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	private const           string      TodoVisibleBool                 = "Visible";
	private const           string      TodoPressed                     = "Pressed";
	private const           string      DescriptionVisibleBool          = "Show";

	#region Variables
	[SerializeField] private                Animator    mState;

	[SerializeField] private                Text        mTimerLabel;
	[SerializeField] private                float           mHideDelay  = 1.67f;
	[SerializeField] private                Text mDescription;


	[SerializeField] private                TimerUpdater mTimer;
	[SerializeField] private                Animator    mInfoBubble;

	private                             Coroutine   mHideDescription    = null;
	#endregion
	#region Unity Functions
	
	void Update()
	{
        // The badge stays up only while the timer runs and at least one offer, a dynamic deal or
        // an active starter pack, still exists.
        if (mTimer.IsTimerDone() ||
            (!DynamicConversionSystem.HasDealAvailable && !SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive()))
		{
			mState.SetBool(TodoVisibleBool, false);
			gameObject.SetActive(false);
			transform.localScale = new Vector3(0, 0, 1);
		} 
	}
	#endregion Unity Functions

	#region Protected Methods

	IEnumerator RescaleOnNextFrame()
	{
		yield return new WaitForSeconds(0);
		transform.localScale = new Vector3(1, 1, 1);
	}

	#endregion

    #region Public Methods
    public void SetupAndShow()
    {
        transform.localScale = new Vector3(0, 0, 1);
        gameObject.SetActive(true);
        StartCoroutine(RescaleOnNextFrame());

        // The starter pack takes priority over the dynamic deal. Its TimeLeft() is multiplied by
        // 3600, so a value of 2 starts the timer at 7200 seconds.
        if (SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive())
        {
            mTimer.SetAndStart((float)(SwrveConfig.Get<StarterPackBundlePackConfig>().TimeLeft() * 3600));
        }
        else
        {
            mTimer.SetAndStart((float)DynamicConversionSystem.DurationRemaining.TotalSeconds);
        }
        mState.SetBool(TodoVisibleBool, true);
    }
    #endregion
	#region Event Handlers
	#region IPointerDownHandler
	public void OnPointerDown(PointerEventData data)
	{
		mState.SetBool(TodoPressed, true);
	}
	#endregion

	#region IPointerUpHandler
	public void OnPointerUp(PointerEventData data)
	{
		mState.SetBool(TodoPressed, false);

        // The popup opens only while the Visible flag is set, so a release on a badge that is
        // hiding does nothing. Both popup callbacks are empty.
        if (mState.GetBool(TodoVisibleBool))
        {
            DynamicConversionSystem.ShowLimitedTimeOfferPopup(delegate() { }, delegate() { });
        }
	}
	#endregion
	#region IPointerClickHandler
	public void OnPointerClick(PointerEventData data)
	{
	}
	#endregion

	#endregion
}
