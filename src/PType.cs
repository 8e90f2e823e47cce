/// <summary>
/// Store product type of an IAPItem.
/// </summary>
public enum PType
{
	Consumable,
	NonConsumable,
	Subscription
}
