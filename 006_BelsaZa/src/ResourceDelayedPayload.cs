/*
 * Unlike ResourcePayload, this changes the datum only on the first Apply, and Cancel merely marks
 * it used, so nothing is added.
 */
using Taldavex.Data;
using System;

public class ResourceDelayedPayload : BaseResourcePayload
{
    public ResourceDelayedPayload(Datum<int> res, int amount, Action<int> onApply) : base(res, amount, onApply) {}

    public override void Apply()
    {
        if (!mUsed)
        {
            base.Apply();
            mDatum.Value += mAmount;
            mUsed = true;
        }
    }

    public override void Cancel()
    {
        mUsed = true;
    }
}
