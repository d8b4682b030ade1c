/*
 * Two reward action kinds: none (0, the default) and regionOpened.
 */
namespace DB.GUI.Race.RaceEnded.Results
{
	public enum RewardActionType
	{
		none,
		regionOpened
	}
}
