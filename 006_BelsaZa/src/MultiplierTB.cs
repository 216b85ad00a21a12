/*
 * Timed score multiplier booster. Boost turns on the scene controller's multiplier. Update counts
 * play time while the scene timer runs, switches on a warning near the end and then ends the
 * boost. Missed clicks in the scene prompt the inactivity highlight.
 */
using BelsaZa;

public class MultiplierTB : TacticalBooster
{
    private float mBoosterLenght = 5;
    private float mWarningLenght = 2;
    private float mElapsed = 0;
    /// <summary>
    /// While true, ActivateBooster ignores every call, so the button stays disabled for the whole
    /// effect.
    /// </summary>
    private bool IsEffectActive;
    private bool mIsWarningStarted = false;

    public override void Initialize(ITacticalBoostersView view, TacticalBoosterButton associatedButton, int cost)
    {
        base.Initialize(view, associatedButton, cost);

        EconomyConfig economyConfig = SwrveConfig.Get<EconomyConfig>();
        mBoosterLenght = economyConfig.MultiplierTacticalBoosterLenght;
        mWarningLenght = economyConfig.MultiplierTacticalBoosterWarningLenght;

        HiddenObjectSceneController.RegisterMissClick(TryToStartInactivityFeedback);
    }

    public override SaveData.BoosterInventory.TacticalBoosterType BoosterType()
    {
        return SaveData.BoosterInventory.TacticalBoosterType.Multiplier;
    }

    public override int FeedbackPriority()
    {
        return 0;
    }

    /// <summary>
    /// base.Boost disables the button before IsEffectActive becomes true, so the override does not
    /// swallow that call.
    /// </summary>
    protected override void Boost()
    {
        base.Boost();

        mIsWarningStarted = false;
        IsEffectActive = true;
        mButton.StopInactivityFeedback();
        mTacticalBoostersView.NotifyFeedbackEnd();

        HiddenObjectSceneController.ActivateMultiplierBoost(true);
    }

    protected override string BoosterTypeToString()
    {
        return "Tactic_Multiplier";
    }

    public void OnDestroy()
    {
        HiddenObjectSceneController.UnegisterMissClick(TryToStartInactivityFeedback);
    }

    /// <summary>
    /// IsEffectActive is cleared before ActivateBooster(true) so the override lets the button
    /// re-enable.
    /// </summary>
    private void StopBoost()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("TA_BT_PerformanceMult_END");
        IsEffectActive = false;
        ActivateBooster(true);
        HiddenObjectSceneController.ActivateMultiplierBoostWarning(false);
        HiddenObjectSceneController.ActivateMultiplierBoost(false);
    }

    private void StartWarning()
    {
        mIsWarningStarted = true;
        HiddenObjectSceneController.ActivateMultiplierBoostWarning(true);
    }

    public override void ActivateBooster(bool active)
    {
        if (IsEffectActive)
        {
            return;
        }

        base.ActivateBooster(active);
    }

    /// <summary>
    /// Example: with a length of 5 and a warning of 2, the warning starts once 3 seconds have
    /// accumulated, and the boost stops at 5 and resets the counter. Time only accumulates while
    /// the scene timer has started.
    /// </summary>
    public void Update()
    {
        if (IsEffectActive && HiddenObjectSceneController.IsTimerStarted())
        {
            mElapsed += UnityEngine.Time.deltaTime;
            if (mElapsed >= mBoosterLenght)
            {
                mElapsed = 0;
                StopBoost();
            }
            else if (!mIsWarningStarted && mElapsed >= mBoosterLenght - mWarningLenght)
            {
                StartWarning();
            }
        }
    }

    /// <summary>
    /// Called on each missed click registered in Initialize.
    /// </summary>
    private void TryToStartInactivityFeedback()
    {
        if (mTacticalBoostersView.ValidateInactivityFeedback(this))
        {
            mButton.PlayInactivityFeedback();
        }
    }
}
