/*
 * Helper booster that enables or disables itself from the view's indice count and, when used, asks
 * the view to activate the helper with five indices. Its feedback priority is 1, between
 * Multiplier's 0 and Time's 2.
 */
using BelsaZa;

public class HelperTB : TacticalBooster
{
    private int mInactivityFeedbackTreshold = 1; //when indiceCount is smaller or equal, the button will get highlight
    private const int mIndiceCount = 5; //indice count when clicking on booster

    public override void Initialize(ITacticalBoostersView view, TacticalBoosterButton associatedButton, int cost)
    {
        base.Initialize(view, associatedButton, cost);

        mInactivityFeedbackTreshold = SwrveConfig.Get<EconomyConfig>().HelperTacticalBoosterInactivityTreshold;

        // Subscribes to count changes; OnDestroy removes the same handler.
        mTacticalBoostersView.RegisterOnIndiceCountChange(OnHelperIndiceCountChange);
    }

    public override SaveData.BoosterInventory.TacticalBoosterType BoosterType()
    {
        return SaveData.BoosterInventory.TacticalBoosterType.Helper;
    }

    public override int FeedbackPriority()
    {
        return 1;
    }

    protected override void Boost()
    {
        base.Boost();
        mButton.StopInactivityFeedback();
        mTacticalBoostersView.NotifyFeedbackEnd();
        mTacticalBoostersView.ActivateHelperTacticalBooster(mIndiceCount);
    }

    protected override string BoosterTypeToString()
    {
        return "Tactic_Helper";
    }

    public void OnDestroy()
    {
        mTacticalBoostersView.UnregisterOnIndiceCountChange(OnHelperIndiceCountChange);
    }

    /// <summary>
    /// Example: with mIndiceCount 5, a count of 5 disables the button and 4 enables it. A count at
    /// or below the configured threshold also asks the view whether this booster may play its
    /// inactivity highlight.
    /// </summary>
    private void OnHelperIndiceCountChange(int newCount)
    {
        ActivateBooster(newCount < mIndiceCount);

        if (newCount <= mInactivityFeedbackTreshold)
        {
            if (mTacticalBoostersView.ValidateInactivityFeedback(this))
            {
                mButton.PlayInactivityFeedback();
            }
        }
    }
}
