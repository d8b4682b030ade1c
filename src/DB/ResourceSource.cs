/*
 * Seven sources of a resource gain, with unknown (0) as the default.
 */
namespace DB
{
	public enum ResourceSource
	{
		unknown,
		chest,
		craft,
		levelup,
		premShop,
		quest,
		raceWin
	}
}
