/*
 * Event carrying the race state that was completed.
 */
using UnityEngine;

namespace DB.Race.Events{
	public class StateComplited : Event {
		public RaceState state;

		public StateComplited( RaceState state ) : base( EventType.stateComplited )
		{
			this.state = state;
		}
	}
}
