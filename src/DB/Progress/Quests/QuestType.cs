/*
 * Two quest kinds: important (0, the default) and additional (1).
 */
namespace DB.Progress.Quests
{
	public enum QuestType
	{
		important,
		additional
	}
}
