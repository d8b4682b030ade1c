// Stand-in for Google Play Games events (GooglePlayGames.BasicApi.Events): increments kept in memory.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEventsClient
	{
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}

	class EventsClient : IEventsClient
	{
		readonly Dictionary<string, ulong> counts = new Dictionary<string, ulong>();

		public void IncrementEvent(string eventId, uint stepsToIncrement)
		{
			ulong count;
			counts.TryGetValue(eventId, out count);
			counts[eventId] = count + stepsToIncrement;
		}
	}
}
