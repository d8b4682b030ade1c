/*
 * Four values, a quest and three race kinds, with nothing else attached.
 */
namespace DB
{
	public enum OpenEvent
	{
		quest,
		randomRace,
		ladderRace,
		bossRace
	}
}
