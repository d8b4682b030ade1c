/*
 * Eleven race states numbered 0 to 10, starting from startPrepare.
 */
namespace DB.Race
{
	public enum RaceState
	{
		startPrepare,
		tireHeating,
		tireHeatingEnded,
		classicStartProcess,
		rollonStartProcess,
		folstart,
		inProgress,
		ended,
		script_1,
		script_2,
		script_3
	}
}
