/*
 * Four race maps numbered 0 to 3: three of region_1 and one of region_2.
 */
namespace DB.Race
{
	public enum MapID
	{
		region_1_DragStrip,
		region_1_Docks,
		region_1_Illegal,
		region_2_MountinRoad
	}
}
