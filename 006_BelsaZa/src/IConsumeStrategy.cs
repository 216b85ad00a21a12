/*
 * Consumes a purchase and reports the outcome through registered callbacks: success receives the
 * Purchase, failure receives a string. The Unregister calls take the same delegate instances that
 * were registered.
 */
using System;

public interface IConsumeStrategy
{
	void RegisterConsumeSucceededCallback(Action<PurchaseConsumeFallback.Purchase> callback);

	void RegisterConsumeFailedCallback(Action<string> callback);

	void UnregisterConsumeSucceededCallback(Action<PurchaseConsumeFallback.Purchase> callback);

	void UnregisterConsumeFailedCallback(Action<string> callback);

	void Consume(PurchaseConsumeFallback.Purchase purchase);
}
