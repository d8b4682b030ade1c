/*
 * Base for AI drivers: it keeps the race and the controlled member, and Race.Update calls Update
 * on each call.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Race.Bots{
	public abstract class Bot {
		protected DB.Race.Race	race;
		protected RaceMember	raceMember;

		protected Phase phase;

		protected enum Phase{
			idle,
			freeDrive
		}

		public Bot(DB.Race.RaceMember member, Race race)
		{
			this.race = race;
			raceMember = member;
		}

		public virtual void Update(){}
	}
}
