/*
 * Race screen GUI whose root node is marked with allow_swipe.
 */
using LanteTra;
using DB.GUI.MainMenu;

namespace DB.GUI.Controllers
{
	public class Race : LanteTra.UI.GUI
	{
		public Race(LanteTra.Environment environment) : base(environment)
		{ rootNode.SetAttribute("allow_swipe"); }
	}
}
