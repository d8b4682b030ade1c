/*
 * Four quest states; intProgress is 0 and so the default.
 */
namespace DB.Progress.Quests
{
	public enum QuestState
	{
		intProgress,
		complited,
		finished,
		canceled
	}
}
