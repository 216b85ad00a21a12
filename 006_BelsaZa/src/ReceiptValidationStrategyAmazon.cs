/*
 * Validates a receipt by sending it with the signature and the current user's ID in a verify
 * request. The reply is routed to the stored success or failure callback, depending on the result.
 */
using System;
using Taldavex;
using Taldavex.Promise;
using Taldavex.Requests.StoreReceipt;

public class ReceiptValidationStrategyAmazon : ReceiptValidationStrategy
{
    string mReceipt = null;

    public event Action OnValidateReceipt;
    public event Action OnFailValidateReceipt;
    
    public void ValidateReceipt(string receipt, Action successCallback, Action failCallback, string signature = "")
    {
        mReceipt = receipt;
        // Assigning to the events replaces any earlier subscribers, so each call keeps only the
        // latest pair of callbacks.
        OnValidateReceipt = successCallback;
        OnFailValidateReceipt = failCallback;

        string customerId = TaldavexSingleton.Context.CurrentUser.Value.LongSwrveID.Value;

        Amazon.SendVerifyReceiptRequest(TaldavexSingleton.MarketContext, signature, mReceipt, customerId).Then((res) =>
        {
            // An error result goes to OnValidationFallBack, which still reports success; only a
            // response marked invalid reaches the failure callback.
            res.Result.Match(ex => OnValidationFallBack(ex), (OK) => OnValidationSuccess(OK));
        }).Done();
    }

    /// <summary>
    /// Fall Back - Validate Receipt
    /// </summary>
    public void OnValidationFallBack(Exception ex)
    {
        OnValidateReceipt();
    }

    public void OnValidationSuccess(Amazon.VerifyReceiptResponse res)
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
}
