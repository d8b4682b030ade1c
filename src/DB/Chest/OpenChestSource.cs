/*
 * Four sources for opening a chest; storage is 0 and so the default.
 */
namespace DB.Chest
{
	public enum OpenChestSource
	{
		storage,
		freeChest,
		premShop,
		action
	}
}
