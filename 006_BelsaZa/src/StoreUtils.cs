/// <summary>
/// Store messages shown to the player.
/// </summary>
public static class StoreUtils
{
    private const string BillingNotSupportedTitle = "STORE_BILLING_NOT_SUPPORTED_TITLE";
    private const string BillingNotSupportedMessage = "STORE_BILLING_NOT_SUPPORTED_MESSAGE";

    /// <summary>
    /// Tells the player that purchases cannot be made on this device.
    /// </summary>
    public static void ShowBillingNotSupported()
    {
        GenericMessagePopup.Show(BillingNotSupportedTitle, BillingNotSupportedMessage);
    }
}
