/*
 * Race event types; stateComplited, value 0, is the only member.
 */
namespace DB.Race.Events
{
	public enum EventType
	{
		stateComplited
	}
}
