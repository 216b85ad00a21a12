// Stand-in for Prime31's StoreKit plugin (StoreKitBinding, StoreKitManager, StoreKitProduct): the store validates no receipt.
using System;

/// <summary>
/// A product as the store describes it; the game also uses it as its common product record.
/// </summary>
public class StoreKitProduct
{
	public string productIdentifier;
	public string title;
	public string description;
	public string price;
	public string currencySymbol;
}

public static class StoreKitBinding
{
	public const string ReceiptRefusedError = "receipt not valid: nothing was paid";

	/// <summary>
	/// Nothing was ever paid, so every receipt answers the validation-failed event before the
	/// call returns.
	/// </summary>
	public static void validateReceipt(string base64EncodedTransactionReceipt, bool isTestReceipt)
	{
		StoreKitManager.RaiseReceiptValidationFailed(ReceiptRefusedError);
	}
}

public static class StoreKitManager
{
	public static event Action receiptValidationSuccessful;
	public static event Action<string> receiptValidationFailed;

	internal static void RaiseReceiptValidationFailed(string error) { receiptValidationFailed?.Invoke(error); }
}
