/*
 * Four toast icons: quest (0), resource, chests and upgrades.
 */
namespace DB.GUI
{
	public enum ToastIcon
	{
		quest,
		resource,
		chests,
		upgrades
	}
}
