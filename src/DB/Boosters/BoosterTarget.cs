namespace DB.Boosters
{
	/// <summary>
	/// What a booster applies to: the car or the character.
	/// </summary>
	public enum BoosterTarget
	{
		car,
		character
	}
}
