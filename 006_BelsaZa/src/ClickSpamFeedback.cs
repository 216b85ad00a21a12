/*
 * Shows a timed feedback message after spam clicking and locks input while it is up. InitialSetup
 * must run first: it stores the owner, caches the message's Animation and hides the object. Show
 * activates the object, locks input, plays the eyes animation forward and schedules the countdown
 * particles. Update adds up time and calls HideAndReset once the display length is reached, which
 * plays the animation backwards. When OnAnimStart runs with the reversed flag set, it hides the
 * object, restores input and closes the owner's GUI.
 */
using UnityEngine;
using System.Collections;

public class ClickSpamFeedback : MonoBehaviour {

    private const float EndAnimBuffer = 1.5f;

    public GameObject mMessageDisplay;
    public float mDisplayLenght = 5f;
    public ParticleSystem mCountDown;
    public UnityEngine.UI.Text mTextForNinjaBugFix;
    
    private float mElapsed;
    private bool mIsMessageDiplayed;
    private bool mIsReversed;
    
    private Animation mAnimation;

    private BelsaZa.SpamClickFeedbackView mOwner;

    public void Start()
    {
        mDisplayLenght = SwrveConfig.Get<ho_config>().ClickSpamDisplayLength;
    }

    public void Update()
    {
        if (mIsMessageDiplayed)
        {
            mElapsed += Time.deltaTime;

            if (mElapsed >= mDisplayLenght)
            {
                HideAndReset();
            }
        }

        NinjaBugFix();
    }

    public void InitialSetup(BelsaZa.SpamClickFeedbackView owner)
    {
        mOwner = owner;
        mAnimation = mMessageDisplay.GetComponent<Animation>();

        MinimumLenghtValidation();

        gameObject.SetActive(false);
    }

    public void Show()
    {
        if (!mIsMessageDiplayed)
        {
            gameObject.SetActive(true);
            mIsMessageDiplayed = true;
            mIsReversed = false;

            LockInputManager.DisableGameplayInput();
            LockInputManager.DisableGUIInput(false);

            mAnimation["SpamMissClick_Eyes"].speed = 1;
            mAnimation.Play();

            // The countdown starts late enough to end 1.5 seconds after the display time, e.g.
            // length 5 and particle duration 2 give a 4.5 second delay.
            StartCoroutine(DelayedCountDown(mDisplayLenght - mCountDown.duration + EndAnimBuffer));
        }
    }

    private void MinimumLenghtValidation()
    {
        // Lengths under 3 seconds are raised to 3 before any Show.
        if (mDisplayLenght < 3f)
        {
            Debug.LogWarning("SpamClick feedback cannot last less than 3 seconds. Readjusting...");
            mDisplayLenght = 3f;
        }
    }

    public void HideAndReset()
    {
        mElapsed = 0f;
        mIsMessageDiplayed = false;
        mIsReversed = true;

        // A negative speed with time set to the clip's end plays the eyes clip backwards from its
        // last frame.
        mAnimation["SpamMissClick_Eyes"].speed = -1f;
        mAnimation["SpamMissClick_Eyes"].time = mAnimation["SpamMissClick_Eyes"].length;
        mAnimation.Play();
    }

    private IEnumerator DelayedCountDown(float delay)
    {
        yield return new WaitForSeconds(delay);

        mCountDown.Play();
    }

    private void OnAnimStart()
    {
        // A forward start leaves everything as it is.
        if (mIsReversed)
        {
            gameObject.SetActive(false);

            // Gameplay input stays locked once the game has ended, but GUI input is always
            // restored.
            if (!HiddenObjectSceneController.GameEnded)
            {
                LockInputManager.EnableGameplayInput();
            }
                
            LockInputManager.EnableGUIInput(false);

            mOwner.CloseGui();
        }
    }

    private void NinjaBugFix()
    {
        mTextForNinjaBugFix.SetVerticesDirty();
    }
}
