/*
 * Five gear shift ratings: ready (0), early, good, best and late.
 */
namespace DB.Physic.Car
{
	public enum ShiftingState
	{
		ready,
		early,
		good,
		best,
		late
	}
}
