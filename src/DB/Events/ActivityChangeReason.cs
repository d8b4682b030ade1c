/*
 * Two reasons for an activity change: complited (0, the default) or reroll (1).
 */
namespace DB.Events
{
	public enum ActivityChangeReason
	{
		complited,
		reroll
	}
}
