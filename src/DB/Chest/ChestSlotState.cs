/*
 * Five chest slot states, with unknown (0) as the default value.
 */
namespace DB.Chest
{
	public enum ChestSlotState
	{
		unknown,
		empty,
		full,
		openning,
		opened
	}
}
