/*
 * Extension methods that wrap a float or int in a style unit (ScreenHeight, Percent, or a Unit
 * tagged SUnit.pixel), with several names for each kind that all do the same.
 */
namespace LanteTra.UI
{
	/// <summary>
	/// Единицы стиля из чисел: 0.05f.sh(), 6f.px(), 50f.percent()
	/// </summary>
	public static class UnitExtension
	{
		// доля высоты экрана
		public static ScreenHeight sh(this float v) { return new ScreenHeight(v); }
		public static ScreenHeight sh(this int v) { return new ScreenHeight(v); }
		public static ScreenHeight screenHeight(this float v) { return new ScreenHeight(v); }
		public static ScreenHeight sheight(this float v) { return new ScreenHeight(v); }
		public static ScreenHeight hp(this float v) { return new ScreenHeight(v); }

		// проценты от родителя
		public static Percent percent(this float v) { return new Percent(v); }
		public static Percent percent(this int v) { return new Percent(v); }

		// пиксели
		public static Unit px(this float v) { return new Unit(v, SUnit.pixel); }
		public static Unit p(this float v) { return new Unit(v, SUnit.pixel); }
		/// <summary>
		/// This name takes an int, while px and p take only floats.
		/// </summary>
		public static Unit pixels(this int v) { return new Unit(v, SUnit.pixel); }
		public static Unit U(this float v) { return new Unit(v, SUnit.pixel); }
		public static Unit U(this int v) { return new Unit(v, SUnit.pixel); }
		public static Unit un(this float v) { return new Unit(v, SUnit.pixel); }
		/// <summary>
		/// This is the only method that takes the unit type, so 2f.Unit(SUnit.screenHeight) differs
		/// from 2f.px(); when the type is left out it is pixel, like the others.
		/// </summary>
		public static Unit Unit(this float v, SUnit type = SUnit.pixel) { return new Unit(v, type); }
	}
}
