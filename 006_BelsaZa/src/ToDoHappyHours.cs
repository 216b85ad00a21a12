/*
 * Shows a timed happy-hours badge. SetupAndShow activates it at zero scale, fills the description
 * from the happy-hours config and starts the timer with the time left. It then sets the Animator's
 * Visible flag. Update hides and deactivates the badge once the timer reports done. Press and
 * release drive the Pressed flag, and a click toggles the info bubble.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToDoHappyHours : MonoBehaviour,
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
		if (mTimer.IsTimerDone() )
		{
			mState.SetBool(TodoVisibleBool, false);
			// Deactivating the object also stops Update, so this hide runs once per show. The
			// scale is reset to zero to match the state SetupAndShow starts from.
			gameObject.SetActive(false);
			transform.localScale = new Vector3(0, 0, 1);
		} 
	}
	#endregion Unity Functions

	#region WidgetMachine

	#region Public Method

	public void SetupAndShow()
	{
		transform.localScale = new Vector3(0, 0, 1);
		gameObject.SetActive(true);
		StartCoroutine(RescaleOnNextFrame());

		HappyHoursConfig config = SwrveConfig.Get<HappyHoursConfig>();
		mDescription.text = config.GetHappyHourText();
		mTimer.SetAndStart((float)config.TimeLeft.TotalSeconds);

		mState.SetBool(TodoVisibleBool, true);
	}
	#endregion Public Method
	#endregion WidgetMachine

	#region Protected Methods

	IEnumerator RescaleOnNextFrame()
	{
		// A zero-second wait still resumes on a later frame, so the badge stays at zero scale for
		// at least one frame after activation.
		yield return new WaitForSeconds(0);
		transform.localScale = new Vector3(1, 1, 1);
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
	}
	#endregion
	#region IPointerClickHandler
	public void OnPointerClick(PointerEventData data)
	{
		ToggleDescription();
	}
	#endregion

	#endregion
	#region Private Methods

	private void ToggleDescription()
	{
		// The bubble's current Show flag is read back and flipped, so each click alternates
		// between open and closed.
		bool showDesc = !mInfoBubble.GetBool(DescriptionVisibleBool);
		mInfoBubble.SetBool(DescriptionVisibleBool, showDesc);
	}
	#endregion


}
