namespace DB.GUI
{
	// Car.GetCarScores: the numbers the garage and dealer show
	public class CarScores
	{
		/// <summary>
		/// Plain holder; every field stays 0 until assigned.
		/// </summary>
		public int rating;
		public int power;
		public int acceleration;
		public int speed;
		public int grip;
		public int transmissionTime;
	}
}
