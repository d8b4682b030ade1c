/*
 * Three drag race modes: classic (0, the default), rollon and expert.
 */
namespace DB.Race.Drag
{
	public enum DragRaceMode
	{
		classic,
		rollon,
		expert
	}
}
