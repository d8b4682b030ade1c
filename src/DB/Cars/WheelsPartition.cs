namespace DB.Cars
{
	/// <summary>
	/// The three partitions that wheels are grouped into: standart, sport and rays.
	/// </summary>
	public enum WheelsPartition
	{
		standart,
		sport,
		rays
	}
}
