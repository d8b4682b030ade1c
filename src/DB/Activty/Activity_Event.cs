/*
 * Gives region events a ready time and derives their cooldown from the application's local clock.
 * It writes or reads an event as the bare JSON fields type, seed and ready, and on reading picks
 * the subclass from the stored race type.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Activty
{
	/// <summary>
	/// Событие региона. После гонки новое событие доступно с readyTime
	/// </summary>
	public class Activity_Event : Activity
	{
		public int readyTime;

		public bool onCooldown { get { return readyTime > LanteTra.Application.localTime; } }
		public int cooldownTime
		{
			get
			{
				// Clamped at zero: ready 1000 at local time 940 gives 60, and at local time 1100
				// gives 0.
				int time = readyTime - LanteTra.Application.localTime;
				return time > 0 ? time : 0;
			}
		}

		public void ToJSON(StringBuilder stream)
		{
			stream.Append("\"type\":").Append((int)raceDefinition.type);
			stream.Append(",\"seed\":").Append(randomSeed);
			stream.Append(",\"ready\":").Append(readyTime);
		}

		public static Activity_Event CreateFromJSON(Dictionary<string, object> root)
		{
			Activity_Event ev = null;
			switch ((RaceType)root.GetInt("type"))
			{
				case RaceType.car_swap:
					ev = new Activity_Event_Swap();
					break;
			}
			ev.randomSeed = root.GetInt("seed");
			ev.readyTime = root.GetInt("ready");
			return ev;
		}
	}
}
