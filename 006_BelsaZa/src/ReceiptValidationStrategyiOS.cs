/*
 * Validates an iOS receipt with a server verify request. If that request errors, it falls back to
 * StoreKit validation on the device and listens to its success and failure events until one of
 * them fires. Either path ends in the success or fail callback given to ValidateReceipt.
 */
using System;
using UnityEngine;
using Taldavex.Requests.StoreReceipt;
using Taldavex;

public class ReceiptValidationStrategyiOS : ReceiptValidationStrategy
{
#region members
    private string mReceipt;
    private bool mIsFallback = false;

    public event System.Action OnValidateReceipt;
    public event System.Action OnFailValidateReceipt;
#endregion // members

    public ReceiptValidationStrategyiOS()
    {

    }

    #region ReceiptValidationStrategy implementation

    public void ValidateReceipt(string receipt, System.Action successCallback, System.Action failCallback, string signature = "")
    {
        bool sandbox = false;
        mReceipt = receipt;
        OnValidateReceipt = successCallback;
        OnFailValidateReceipt = failCallback;

        // Reset on every call so that only a fallback run unsubscribes from the StoreKit events in
        // OnValidationFail.
        mIsFallback = false;
        string swrveID = TaldavexSingleton.Context.CurrentUser.Value.LongSwrveID.Value;

        // sandbox is always false, so true is passed here.
        Ios.SendVerifyReceiptRequest(TaldavexSingleton.MarketContext, !sandbox, receipt, swrveID)
            .Then((res)=>
            {
                res.Result.Match(OnValidationFallBack, OnValidationSuccess);
            })
            .Done();
    }

    public void OnValidationFallBack(System.Exception ex)
    {
        mIsFallback = true;

        Debug.LogWarning("receipt validation fail");
        // Whichever handler fires removes both subscriptions. A server-side invalid result never
        // subscribes, which is why OnValidationFail checks mIsFallback.
        StoreKitManager.receiptValidationFailed += OnValidationFail;
        StoreKitManager.receiptValidationSuccessful += OnFallBackValidationSuccess;

        StoreKitBinding.validateReceipt(mReceipt, false);
    }

    public void OnValidationSuccess(Ios.VerifyReceiptResponse res)
    {
        if(res.Valid)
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

        StoreKitManager.receiptValidationFailed -= OnValidationFail;
        StoreKitManager.receiptValidationSuccessful -= OnFallBackValidationSuccess;
    }

    public void OnValidationFail(string error = "")
    {
        OnFailValidateReceipt();
        if (mIsFallback)
        {
            StoreKitManager.receiptValidationFailed -= OnValidationFail;
            StoreKitManager.receiptValidationSuccessful -= OnFallBackValidationSuccess;
        }
    }

    #endregion
}
