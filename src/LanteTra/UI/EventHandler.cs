namespace LanteTra.UI
{
	/// <summary>
	/// Inside LanteTra.UI this delegate takes precedence over System.EventHandler.
	/// </summary>
	public delegate void EventHandler(Element sender, Event e);
}
