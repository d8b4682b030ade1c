namespace DB.Cars
{
	// the 8 body parts in Styling's save order (Car.stylingSlots[(int)slot]);
	// the older names that GUI.Cameras.Styling/Settings index their 8 camera points with, by where the points are
	public enum StylingSlots
	{
		frontBumber = 0,
		frontLight = 1,
		hood = 2,
		skirt = 3,
		backBumber = 4,
		backLight = 5,
		spoiler = 6,
		decor = 7,
		/// <summary>
		/// _count is the number of real slots. _undefined lies outside that range.
		/// </summary>
		_count = 8,
		_undefined = 9,
		/// <summary>
		/// These aliases share values with the slots above, so a switch cannot list both names.
		/// </summary>
		blackIn = frontBumber,
		blackOut = frontLight,
		glossAero = hood,
		suspension = skirt,
		flames = backBumber,
		brakes = backLight,
		colorBody = spoiler
	}
}
