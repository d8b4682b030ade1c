/*
 * Pairs a race type with a distance; both fields are readonly, so a definition never changes after
 * construction.
 */
namespace DB.Activty
{
	/// <summary>
	/// Тип и дистанция гонки
	/// </summary>
	public class RaceDefinition
	{
		public readonly RaceType type;
		public readonly RaceLength length;

		/// <summary>
		/// Shared presets; no equality is overridden, so a new definition with the same pair is not
		/// equal to these.
		/// </summary>
		public static readonly RaceDefinition drag_402 = new RaceDefinition(RaceType.drag, RaceLength.quarter);
		public static readonly RaceDefinition drag_804 = new RaceDefinition(RaceType.drag, RaceLength.half);
		public static readonly RaceDefinition expert_402 = new RaceDefinition(RaceType.expert_drag, RaceLength.quarter);
		public static readonly RaceDefinition expert_804 = new RaceDefinition(RaceType.expert_drag, RaceLength.half);
		public static readonly RaceDefinition rollon_402 = new RaceDefinition(RaceType.rollon_drag, RaceLength.quarter);

		public RaceDefinition(RaceType type, RaceLength length)
		{
			this.type = type;
			this.length = length;
		}
	}
}
