// Stand-in for Prime31's Google Play billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): every purchase answers unpaid, queries return no purchases.
using System;
using System.Collections.Generic;

/// <summary>
/// The billing service. Init answers billing supported; an inventory query answers no purchase
/// and no product; a purchase answers the failed event; a consume of something not owned answers
/// the consume-failed event. Answers come before the call returns.
/// </summary>
public static class GoogleIAB
{
	public const string NotPaidError = "purchase not paid";
	public const int NotPaidResponse = 6;

	static readonly HashSet<string> sOwned = new HashSet<string>();

	/// <summary>
	/// For tests only (nothing in the game sets it): when set, a purchase answers the purchase it
	/// returns instead of failing, and that product is owned until consumed.
	/// </summary>
	public static Func<string, string, GooglePurchase> TestPurchaseAnswer;

	public static void init(string publicKey)
	{
		GoogleIABManager.RaiseBillingSupported();
	}

	public static void unbindService()
	{
	}

	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		Func<string, string, GooglePurchase> answer = TestPurchaseAnswer;
		if (answer == null)
		{
			GoogleIABManager.RaisePurchaseFailed(NotPaidError, NotPaidResponse);
			return;
		}
		GooglePurchase purchase = answer(sku, developerPayload);
		if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
		{
			sOwned.Add(purchase.productId);
		}
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		if (sOwned.Remove(sku))
		{
			GoogleIABManager.RaiseConsumePurchaseSucceeded(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
		}
		else
		{
			GoogleIABManager.RaiseConsumePurchaseFailed("item not owned: " + sku);
		}
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaisePurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Cancelled,
		Refunded
	}

	public string productId;
	public string originalJson;
	public string signature;
	public string developerPayload;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public long priceAmountMicros;
	public string priceCurrencyCode;
}
