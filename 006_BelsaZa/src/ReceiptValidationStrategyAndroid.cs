/*
 * Validates an Android purchase receipt with a server verify request that carries the receipt, its
 * signature and the current user's id. It then reports the result through the success or fail
 * callback given to ValidateReceipt.
 */
using UnityEngine;
using Taldavex.Requests.StoreReceipt;
using Taldavex;

public class ReceiptValidationStrategyAndroid : ReceiptValidationStrategy
{
    private string mReceipt;

    public event System.Action OnValidateReceipt;
    public event System.Action OnFailValidateReceipt;

    public ReceiptValidationStrategyAndroid()
    {

    }
    #region ReceiptValidationStrategy implementation

    public void ValidateReceipt(string receipt, System.Action successCallback, System.Action failCallback, string signature = "")
    {
        mReceipt = receipt;
        // Assignment replaces any earlier subscribers, so only the latest call's callbacks fire; a
        // null callback throws when its outcome arrives.
        OnValidateReceipt = successCallback;
        OnFailValidateReceipt = failCallback;

        string swrveID = TaldavexSingleton.Context.CurrentUser.Value.LongSwrveID.Value;
        
        Android.SendVerifyReceiptRequest(TaldavexSingleton.MarketContext, mReceipt, signature, swrveID)
            .Then((res)=>
                {
                    // Match calls the first handler for an error and the second for a response; an
                    // invalid response also ends in the fail callback.
                    res.Result.Match(OnValidationFallBack, OnValidationSuccess);
                })
            .Done();
    }

    public void OnValidationFallBack(System.Exception ex)
    {
        Debug.LogWarning("receipt validation fail");
        OnValidationFail(ex != null ? ex.Message : string.Empty);
    }

    public void OnValidationSuccess(Android.VerifyReceiptResponse res)
    {
        if (res.Valid)
        {
            OnValidateReceipt();
        }
        else
        {
            OnValidationFail();
        }
    }

    public void OnFallBackValidationSuccess()
    {
        OnValidateReceipt();
    }

    public void OnValidationFail(string error = "")
    {
        OnFailValidateReceipt();
    }
    #endregion
}
