/*
 * Two race notification kinds: positive (0) and negative (1).
 */
namespace DB.GUI.Race.Notification
{
	public enum NotificationType
	{
		positive,
		negative
	}
}
