/*
 * Three shift kinds: nothing (0, the default), starting and shifting.
 */
namespace DB.Physic.Car
{
	public enum ShiftingType
	{
		nothing,
		starting,
		shifting
	}
}
