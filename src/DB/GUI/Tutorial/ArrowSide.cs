/*
 * Four tutorial arrow sides: left (0), right, top and bottom.
 */
namespace DB.GUI.Tutorial
{
	public enum ArrowSide
	{
		left,
		right,
		top,
		bottom
	}
}
