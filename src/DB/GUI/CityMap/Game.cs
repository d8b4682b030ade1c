namespace DB.GUI.CityMap
{
	/// <summary>
	/// Состояние сессии игры на карте города
	/// </summary>
	public static class Game
	{
		// метрика "не хватает топлива" уже отправлена в этой сессии (отправляется один раз)
		public static bool fuelRequestSend = false;
	}
}
