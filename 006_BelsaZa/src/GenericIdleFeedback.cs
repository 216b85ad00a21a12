using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class GenericIdleFeedback : MonoBehaviour
{
    /// <summary>
    /// Seconds of inactivity before the hint animation starts.
    /// </summary>
    private float mIdleFeedbackStartDelay = 20.0f;

	[SerializeField]
	private Animator mAnimator;

    public float IdleFeedbackStartDelay {
        get { return mIdleFeedbackStartDelay; }
        set { mIdleFeedbackStartDelay = value; }
    }
    
    private void Start()
    {
        StartFeedback();
    }

    /// <summary>
    /// Restarts the countdown. Cancelling first stops a pending earlier invoke from firing too
    /// soon.
    /// </summary>
    public void StartFeedback() //CancelInvoke is necessary because when this is called from input, we need to stop invokesuccess from being called
    {              
		CancelInvoke("PlayFeedback");
        Invoke("PlayFeedback", mIdleFeedbackStartDelay);
    }
    
    private void OnDestroy()
    {
		CancelInvoke("PlayFeedback");
    }

    public void PlayFeedback()
    {
		// Clears any leftover stop trigger so it cannot end the new loop at once.
		mAnimator.ResetTrigger("StopFeedbackLoop");
		mAnimator.SetTrigger("StartFeedbackLoop");
    }

    public void CancelFeedback()
    {
		mAnimator.SetTrigger("StopFeedbackLoop");
		// Re-arms the timer after stopping the loop.
		StartFeedback(); //bring it back into await state until next idle toggle
    }
}
