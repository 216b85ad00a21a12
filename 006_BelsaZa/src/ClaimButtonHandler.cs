/*
 * Chooses which one of the claim button, the Facebook connect button and the progress bar an
 * achievement entry shows. States are checked in order: completed, then ready to claim, then in
 * progress. Once the first achievement has been claimed and Facebook is connected, the current
 * step is marked as seen. The optional callback runs after the update, even when no branch
 * matched.
 */
using System;
using UnityEngine;

public class ClaimButtonHandler : MonoBehaviour 
{
    [SerializeField]
    private AchievementGroupEntry mEntry;

    [SerializeField]
    private GameObject mFacebookButton;

    [SerializeField]
    private GameObject mClaimButton;

    [SerializeField]
    private GameObject mProgressBar;

    /// <summary>
    /// Refreshes the claim section.
    /// </summary>
    public void RefreshClaimSection(Action onRefreshed = null)
    {
        // A completed family hides all three controls.
        if (mEntry.IsAchievementFamilyCompleted())
        {
            mClaimButton.SetActive(false);
            mFacebookButton.SetActive(false);
            mProgressBar.SetActive(false);
        }
        else if (mEntry.IsAchievementReadyToClaim())
        {
            // Computed before SetCurrentStepSeen below. Once the first achievement has been
            // claimed, a step the user hasn't seen unlocked is gated behind Facebook connect; the
            // first claim itself is never gated.
            bool lockedWithFacebookConnect = !mEntry.IsFacebookConnected 
                && mEntry.HasFirstAchievementBeenClaimed() 
                && !mEntry.HasUserSeenCurrentStepUnlocked();

            if (mEntry.HasFirstAchievementBeenClaimed() && mEntry.IsFacebookConnected)
            {
                mEntry.SetCurrentStepSeen();
            }

            if (lockedWithFacebookConnect)
            {
                LockWithFacebookConnect();
            }
            else
            {
                mClaimButton.SetActive(true);
                mFacebookButton.SetActive(false);
                mProgressBar.SetActive(false);
            }
        }
        else if (mEntry.IsAchievementInProgress())
        {
            if (mEntry.HasFirstAchievementBeenClaimed() && mEntry.IsFacebookConnected)
            {
                mEntry.SetCurrentStepSeen();
            }

            // An in-progress step shows its progress bar only once it has been seen; otherwise the
            // Facebook connect button is shown instead.
            if (mEntry.HasUserSeenCurrentStepUnlocked())
            {
                mProgressBar.SetActive(true);
                mClaimButton.SetActive(false);
                mFacebookButton.SetActive(false);
            }
            else
            {
                LockWithFacebookConnect();
            }
        }

        if (onRefreshed != null)
        {
            onRefreshed();
        }
    }

    private void LockWithFacebookConnect()
    {
        mClaimButton.SetActive(false);
        mFacebookButton.SetActive(true);
        mProgressBar.SetActive(false);
    }
}
