using LanteTra.Tools.Unity;

namespace DB.Activty
{
	/// <summary>
	/// Событие "обмен машинами": игрок едет на выданной машине
	/// </summary>
	public class Activity_Event_Swap : Activity_Event
	{
		public CarInstanceInfo playerCar;

		/// <summary>
		/// Fixed race: car swap over a quarter; the cars come from Region.InitEvent_Swap.
		/// </summary>
		public Activity_Event_Swap()
		{
			raceDefinition = new RaceDefinition(RaceType.car_swap, RaceLength.quarter);
		}
	}
}
