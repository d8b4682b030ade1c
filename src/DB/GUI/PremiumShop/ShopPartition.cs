/*
 * Four shop partitions: gold (0), silver, resources and chests.
 */
namespace DB.GUI.PremiumShop
{
	public enum ShopPartition
	{
		gold,
		silver,
		resources,
		chests
	}
}
