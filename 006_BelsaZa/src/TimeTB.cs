/*
 * Time booster whose behaviour depends on the game type. In a time attack game (IsReverse) it
 * passes TacticTimeBoosterToAdd to AddTime and is enabled only while there is room under the cap.
 * Otherwise it passes TacticTimeBoosterToRemove. Update plays the inactivity highlight and, in
 * time attack, recomputes whether the button is enabled.
 */
using BelsaZa;

public class TimeTB : TacticalBooster
{
    private int mTimeChange = 10;
    private float mInactivityFeedbackTimeTreshold = 20f; //timer when feedback is getting highlight
    private bool mHasForwardPlayedOnce = false;

    private bool IsReverse
    {
        get
        {
            return HiddenObjectSceneController.GetGameType() == HiddenObjectSceneController.GameType.TimeAttack;
        }
    }

    /// <summary>
    /// mTimeChange is chosen once here, from the game type at that moment.
    /// </summary>
    public override void Initialize(ITacticalBoostersView view, TacticalBoosterButton associatedButton, int cost)
    {
        base.Initialize(view, associatedButton, cost);

        EconomyConfig economyConfig = SwrveConfig.Get<EconomyConfig>();

        mInactivityFeedbackTimeTreshold = economyConfig.TimeTbInactivityTreshold;

        if (IsReverse)
        {
            mTimeChange = economyConfig.TacticTimeBoosterToAdd;
        }
        else
        {
            mTimeChange = economyConfig.TacticTimeBoosterToRemove;
        }
    }

    public override SaveData.BoosterInventory.TacticalBoosterType BoosterType()
    {
        return SaveData.BoosterInventory.TacticalBoosterType.Time;
    }

    public override int FeedbackPriority()
    {
        return 2;
    }

    protected override void Boost()
    {
        base.Boost();
        mButton.StopInactivityFeedback();
        mTacticalBoostersView.NotifyFeedbackEnd();
        // OnActivationEffectEnd re-enables the button when AddTime invokes it.
        HiddenObjectSceneController.HOSceneView.AddTime(mTimeChange, OnActivationEffectEnd);
    }

    protected override string BoosterTypeToString()
    {
        return "Tactic_Time";
    }

    /// <summary>
    /// In time attack, enabling is refused when the remaining room under the cap is smaller than
    /// mTimeChange.
    /// </summary>
    public override void ActivateBooster(bool active)
    {
        if (IsReverse && active && !CanBeActivatedWhenReverse())
        {
            return;
        }

        base.ActivateBooster(active);
    }

    private void OnActivationEffectEnd()
    {
        ActivateBooster(true);
    }

    public void Update()
    {
        if (IsInactivityFeedbackNeeded())
        {
            mButton.PlayInactivityFeedback();
        }

        if (!IsReverse || !HiddenObjectSceneController.IsTimerStarted())
        {
            return;
        }

        if (CanBeActivatedWhenReverse())
        {
            ActivateBooster(true);
        }
        else
        {
            ActivateBooster(false);
        }
    }

    /// <summary>
    /// Example: with a cap of 60 and a change of 10, elapsed 55 leaves 5, below 10, so this is
    /// false; elapsed 45 leaves 15, so this is true.
    /// </summary>
    private bool CanBeActivatedWhenReverse()
    {
        return (HiddenObjectSceneController.TimeAttackCap - HiddenObjectSceneController.ElapsedTime) >= mTimeChange;
    }

    /// <summary>
    /// In time attack, the highlight is requested each frame while ElapsedTime is at or below the
    /// threshold. Otherwise it is requested only once, after ElapsedTime reaches the threshold,
    /// because mHasForwardPlayedOnce then stays true. The view can still veto it.
    /// </summary>
    private bool IsInactivityFeedbackNeeded()
    {
        if (mTacticalBoostersView == null || !HiddenObjectSceneController.IsTimerStarted())
        {
            return false;
        }
        bool needed = false;
        if (IsReverse)
        {
            needed = HiddenObjectSceneController.ElapsedTime <= mInactivityFeedbackTimeTreshold;
        }
        else if (!mHasForwardPlayedOnce)
        {
            needed = HiddenObjectSceneController.ElapsedTime >= mInactivityFeedbackTimeTreshold;
        }

        if (needed)
        {
            needed = mTacticalBoostersView.ValidateInactivityFeedback(this);
        }

        if (needed)
        {
            mHasForwardPlayedOnce = true;
        }

        return needed;
    }
}
