/*
 * Seven semaphore states: waitLaunch (0), three ready steps, stady, go and folstart.
 */
namespace DB.Race
{
	public enum SemophoreState
	{
		waitLaunch,
		ready_1,
		ready_2,
		ready_3,
		stady,
		go,
		folstart
	}
}
