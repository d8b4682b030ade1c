/*
 * Base for race scenarios. The constructor subscribes RaceStateChanged to the race's state
 * changes. stateTime counts time since the last state change: it is reset there and advanced in
 * Update. Subclasses create members in SetEnvironment and override the other hooks.
 */
using UnityEngine;

namespace DB.Race{
	public abstract class Script {

		protected	DB.Race.Race	race;
		public float 		stateTime;
		protected Environments.Race	environment;
		protected RaceMember		player;
		protected RaceMember		opponent;

		protected Activty.Activity activity;

		public Script(DB.Race.Race race)
		{
			this.race = race;
			activity = race.activity;

			race.onStateChanged += RaceStateChanged;
		}

		public virtual void SetEnvironment (Environments.Race environment)
		{
			this.environment = environment;
		}

		public virtual void LoadResource (System.Action compliteCB)
		{
			// The default has nothing to load and completes at once.
			compliteCB ();
		}
		public virtual void EnteryPoint(){}

		public virtual void ProcessEvent(){}

		public virtual void RaceStateChanged(RaceState oldState, RaceState newState, bool handled)
		{
			stateTime = 0;
		}

		public virtual void ProcessRaceState()
		{
			
		}

		public virtual void Update(float dT)
		{
			stateTime += dT;
		}

		public virtual void Remove()
		{
			
		}
	}
}
