// Stand-in for the Amazon In-App Purchasing v2 plugin (com.amazon.device.iap.cpt): every purchase answers FAILED, queries return no product and no purchase.
using System;
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	/// <summary>
	/// The billing service. Responses reach the listeners before the call returns.
	/// </summary>
	public class AmazonIapV2Impl
	{
		public const string StatusSuccessful = "SUCCESSFUL";
		public const string StatusFailed = "FAILED";

		static readonly AmazonIapV2Impl sInstance = new AmazonIapV2Impl();

		public static AmazonIapV2Impl Instance { get { return sInstance; } }

		event Action<GetProductDataResponse> mProductDataListeners;
		event Action<PurchaseResponse> mPurchaseListeners;
		event Action<GetPurchaseUpdatesResponse> mPurchaseUpdatesListeners;

		public void AddGetProductDataResponseListener(Action<GetProductDataResponse> listener) { mProductDataListeners += listener; }
		public void RemoveGetProductDataResponseListener(Action<GetProductDataResponse> listener) { mProductDataListeners -= listener; }
		public void AddPurchaseResponseListener(Action<PurchaseResponse> listener) { mPurchaseListeners += listener; }
		public void RemovePurchaseResponseListener(Action<PurchaseResponse> listener) { mPurchaseListeners -= listener; }
		public void AddGetPurchaseUpdatesResponseListener(Action<GetPurchaseUpdatesResponse> listener) { mPurchaseUpdatesListeners += listener; }
		public void RemoveGetPurchaseUpdatesResponseListener(Action<GetPurchaseUpdatesResponse> listener) { mPurchaseUpdatesListeners -= listener; }

		/// <summary>
		/// The store knows no product: the response map is empty.
		/// </summary>
		public void GetProductData(SkusInput skusInput)
		{
			GetProductDataResponse response = new GetProductDataResponse();
			response.ProductDataMap = new Dictionary<string, ProductData>();
			mProductDataListeners?.Invoke(response);
		}

		public void GetPurchaseUpdates(ResetInput resetInput)
		{
			GetPurchaseUpdatesResponse response = new GetPurchaseUpdatesResponse();
			response.Status = StatusSuccessful;
			response.Receipts = new List<PurchaseReceipt>();
			mPurchaseUpdatesListeners?.Invoke(response);
		}

		/// <summary>
		/// The response goes out with its PurchaseReceipt left null and an AmazonUserData whose
		/// UserId is unset, where the real service would ask the Amazon Appstore to charge the user
		/// and then answer.
		/// </summary>
		public void Purchase(SkuInput skuInput)
		{
			PurchaseResponse response = new PurchaseResponse();
			response.Status = StatusFailed;
			response.AmazonUserData = new AmazonUserData();
			mPurchaseListeners?.Invoke(response);
		}

		/// <summary>
		/// The fulfillment result is dropped here, while the real call reports it to Amazon for
		/// that receipt.
		/// </summary>
		public void NotifyFulfillment(NotifyFulfillmentInput notifyFulfillmentInput)
		{
		}
	}

	public class SkusInput
	{
		public List<string> Skus { get; set; }
	}

	public class SkuInput
	{
		public string Sku { get; set; }
	}

	public class ResetInput
	{
		public bool Reset { get; set; }
	}

	public class NotifyFulfillmentInput
	{
		public string ReceiptId { get; set; }
		public string FulfillmentResult { get; set; }
	}

	public class ProductData
	{
		public string Sku { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Price { get; set; }
	}

	public class GetProductDataResponse
	{
		public Dictionary<string, ProductData> ProductDataMap { get; set; }
	}

	public class AmazonUserData
	{
		public string UserId { get; set; }
	}

	public class PurchaseReceipt
	{
		public string ReceiptId { get; set; }
		public string Sku { get; set; }

		public string ToJson()
		{
			Dictionary<string, object> json = new Dictionary<string, object>();
			json["receiptId"] = ReceiptId;
			json["sku"] = Sku;
			return MiniJSON.Json.Serialize(json);
		}
	}

	public class PurchaseResponse
	{
		public string Status { get; set; }
		public PurchaseReceipt PurchaseReceipt { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
	}

	public class GetPurchaseUpdatesResponse
	{
		public string Status { get; set; }
		public List<PurchaseReceipt> Receipts { get; set; }
	}
}
