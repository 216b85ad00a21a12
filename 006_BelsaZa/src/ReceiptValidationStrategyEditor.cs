/*
 * Accepts every receipt at once: ValidateReceipt calls the success callback straight away, and
 * neither event is ever raised.
 */
using System;
using Taldavex;

public class ReceiptValidationStrategyEditor : ReceiptValidationStrategy
{
    public event Action OnValidateReceipt;
    public event Action OnFailValidateReceipt;


    public void ValidateReceipt(string receipt, Action successCallback, Action failCallback, string signature = "")
    {
        // The receipt and signature are ignored, and failCallback is never called.
        successCallback();
    }

    /// <summary>
    /// Fall Back - Validate Receipt
    /// </summary>
    public void OnValidationFallBack(Exception ex)
    {
        
    }
    
    public void OnValidationFail(string error = "")
    {

    }
}
