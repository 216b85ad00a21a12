using System;

/// <summary>
/// Receipt validation with per-call success and fail callbacks as well as events; signature is
/// optional.
/// </summary>
public interface ReceiptValidationStrategy
{
	event Action OnValidateReceipt;

	event Action OnFailValidateReceipt;

	void ValidateReceipt(string receipt, Action successCallback, Action failCallback, string signature = "");
}
