/*
 * Five tuning element states, with unavailable (0) as the default.
 */
namespace DB.GUI.Garage.Tuning
{
	public enum ElementState
	{
		unavailable,
		available,
		ready,
		installed,
		disabled
	}
}
