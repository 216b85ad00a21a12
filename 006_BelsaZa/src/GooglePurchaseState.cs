/// <summary>
/// Purchase states; PURCHASED is 0, so an unset value reads as purchased.
/// </summary>
public enum GooglePurchaseState
{
	PURCHASED,
	CANCELED,
	REFUNDED
}
