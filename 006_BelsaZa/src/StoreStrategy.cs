using System.Collections.Generic;

/// <summary>
/// Store backend contract. It reports billing support, network and purchase-in-progress status and
/// a product prefix, and it handles billing setup, product data requests, purchases, transaction
/// restores and store re-initialisation.
/// </summary>
public interface StoreStrategy
{
	string Name
	{
		get;
	}

	bool BillingSupportedKnown
	{
		get;
	}

	bool BillingSupported
	{
		get;
	}

	bool NetworkOK
	{
		get;
	}

	bool PurchaseInProgress
	{
		get;
	}

	string ProductPrefix
	{
		get;
	}

	void InitBillingSystem(Dictionary<string, object> customParameters);

	/// <summary>
	/// forceRefresh defaults to false when the caller omits it.
	/// </summary>
	void RequestProductData(string[] productIdentifiers, bool forceRefresh = false);

	void PurchaseProduct(string productIdentifier);

	void RestoreTransactions(bool userRequested);

	void ReinitializeStore();

	bool ProductExists(string productIdentifier);
}
