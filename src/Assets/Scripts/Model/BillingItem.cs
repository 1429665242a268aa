/*
 * Purchasable billing items, with None as the zero default value.
 */
namespace Assets.Scripts.Model
{
	public enum BillingItem
	{
		None = 0,
		Ads = 1,
		Gold100k = 2,
		Gold500k = 3,
		Restore = 4
	}
}
