/*
 * Three tutorial arrow positions: begin (0), middle and end.
 */
namespace DB.GUI.Tutorial
{
	public enum ArrowPosition
	{
		begin,
		middle,
		end
	}
}
