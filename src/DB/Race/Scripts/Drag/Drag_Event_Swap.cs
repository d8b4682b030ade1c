/*
 * Swap event drag race: both cars come from paths named by the swap activity, not from the
 * player's selected car. The opponent is driven by a bot, and the standard per-frame win check
 * decides the result.
 */
using DB.Race.Drag;
using DB.Environments;
using DB.Race.Bots.Drag;
using DB.Cars;
using LanteTra;
using LanteTra.Tools.Unity;
using DB.Physic.Car;
using UnityEngine;
using DB.GUI.Cameras;
using DB.GUI.Race;
using DB.GUI.Race.RaceEnded;
using DB.Race.Bots;
using LanteTra.UI;
using DB.Events;
using Base = DB.Race.Drag.Drag_Event;

namespace DB.Race.Scripts.Drag
{
	public class Drag_Event_Swap : Drag_Base
	{
		protected Base eventRace;
		protected Activty.Activity_Event_Swap activitySwap;

		public Drag_Event_Swap(Base race):base(race){
			this.eventRace = race;
			this.activitySwap = race.activity as Activty.Activity_Event_Swap;
		}

		/// <summary>
		/// The push of the activity's randomSeed comes before the player's car, so both car
		/// constructions run inside the seeded state. Both are loaded with variant -1, and the
		/// player's definition gets no member.
		/// </summary>
		public override void SetEnvironment (DB.Environments.Race environment){
			base.SetEnvironment (environment);
			Common.PushRandomState(eventRace.activity.randomSeed);
			player = new RaceMember(0);
			player.car = 
				new DB.Cars.Car(
					CarDefenition.ParceInstanceDefinitionFromResource(
						activitySwap.playerCar.path,
						null,
						-1
					),
					environment
				);
			race.RegisterMember (player);
			opponent = new RaceMember(1);
			opponent.car = 
				new DB.Cars.Car(
					CarDefenition.ParceInstanceDefinitionFromResource(
						activitySwap.opponentCar.path,
						opponent,
						-1
					),
					environment
				);
			Common.PopRandomSeed();
			race.RegisterMember (opponent);
			race.bots = new Bot[]{ 
				new Drag_Bot (opponent, drag_race) 
			};
		}
		
		public override void RaceStateChanged (RaceState oldState, RaceState newState, bool handled){
			base.RaceStateChanged (oldState,newState,handled);
		}
		
		/// <summary>
		/// During inProgress, the standard win check runs every frame and ends the race when the
		/// player finishes.
		/// </summary>
		public override void Update (float dT){
			base.Update (dT);
			switch (race.state) {
				case RaceState.inProgress:
					StandartDragWinCheck(StandartDragWinAction);
					break;
			}
		}
	}
}
