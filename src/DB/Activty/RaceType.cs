namespace DB.Activty
{
	/// <summary>
	/// Kinds of race; their integer values are written into activity JSON.
	/// </summary>
	public enum RaceType
	{
		drag,
		expert_drag,
		rollon_drag,
		breakout,
		car_swap
	}
}
