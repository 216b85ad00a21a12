/*
 * Cursor that sweeps back and forth along the bar between 0 and 100 percent at mSpeed percent per
 * second, rebuilding its rect every frame with a taller height offset than the zones.
 */
using UnityEngine;

public class KillingCursor : KillingField
{
    public int mSpeed;
    private int mDeltaModifier =1;

    public override void Start()
    {
        base.Start();
        SetRect(30);
    }

    public void Update()
    {
        if (mKillingBar.MiniGameLose || mKillingBar.MiniGameWin || mKillingBar.MiniGamePaused || !mKillingBar.MiniGameStarted)
            return;
        SetRect(30);
        float d = mSpeed * mDeltaModifier * Time.deltaTime;
        // Reverses before stepping outside the range; at speed 50 and a 0.02 s frame the step is
        // 1, so from 99.5 it turns back to 98.5.
        if (this.mPosition + d>100||this.mPosition+d<0)
        {
            mDeltaModifier *= -1;
            d = mSpeed * mDeltaModifier * Time.deltaTime;
        }
        mPosition += d;

    }
}
