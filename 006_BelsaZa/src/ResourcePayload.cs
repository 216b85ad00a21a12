/*
 * BaseResourcePayload holds a datum, an amount and a callback. ResourcePayload adds the amount to
 * the datum as soon as it is built. Apply only runs the callback, and Cancel subtracts the amount
 * again. mUsed makes the first of Apply or Cancel final.
 */
using Taldavex.Data;
using System;

public class BaseResourcePayload
{
    protected Datum<int> mDatum;
    protected int mAmount;
    protected bool mUsed;
    /// <summary>
    /// The default no-op lets Apply call the callback without a null check when the constructor
    /// received null.
    /// </summary>
    protected Action<int> mOnApply = (a) => { };

    public BaseResourcePayload(Datum<int> res, int amount, Action<int> onApply)
    {
        mDatum = res;
        mAmount = amount;
        if (onApply != null)
            mOnApply = onApply;
    }

    public virtual void Apply()
    {
        mOnApply(mAmount);
    }

    public virtual void Cancel() {}

    /// <summary>
    /// For ResourceDelayedPayload, the new total is what the first Apply adds.
    /// </summary>
    public void AddPayloadAmount(int amount)
    {
        mAmount += amount;
    }
}

/// <summary>
/// Set the total amount to datum immediately, Cancel will remove the amount last added to the set.
/// </summary>
public class ResourcePayload : BaseResourcePayload
{
    public ResourcePayload(Datum<int> res, int amount, Action<int> onApply) : base(res, amount, onApply)
    {
        mDatum.Value += amount;
    }

    public override void Apply()
    {
        if (!mUsed)
        {
            base.Apply();
            mUsed = true;
        }
    }

    public override void Cancel()
    {
        if (!mUsed)
        {
            mUsed = true;
            mDatum.Value -= mAmount;
        }
    }
}
