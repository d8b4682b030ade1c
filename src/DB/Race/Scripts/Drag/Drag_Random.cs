/*
 * Random drag race: the player drives a clone of the selected car against one bot whose car is
 * defined by the activity. The standard per-frame win check decides the winner.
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
using DB.GUI.Race.RaceEnded;
using DB.Race.Bots;
using DB.GUI.Race;
using LanteTra.UI;
using DB.Events;
using Base = DB.Race.Drag.Drag_Random;

namespace DB.Race.Scripts.Drag
{
	public class Drag_Random : Drag_Base
	{
		protected Base randomRace;
		public Drag_Random(Base race):base(race){
			this.randomRace = race;
		}
		
		/// <summary>
		/// Only the opponent's car is created between PushRandomState with the activity's
		/// randomSeed and PopRandomSeed. Player 0 is registered before opponent 1, matching the
		/// indexes the base class relies on.
		/// </summary>
		public override void SetEnvironment (DB.Environments.Race environment){
			base.SetEnvironment(environment);
			player = new RaceMember(0);
			player.car = DB.Cars.Car.selected.Clone ();
			race.RegisterMember (player);
			Common.PushRandomState(this.randomRace.activity.randomSeed);
			opponent = new RaceMember(1);
			opponent.car = 
				new DB.Cars.Car(
					CarDefenition.ParceInstanceDefinitionFromResource(
						activity.opponentCar.path,
						opponent,
						activity.opponentCar.variant
					),
					environment
				);
			Common.PopRandomSeed();
			race.RegisterMember (opponent);
			race.bots = new Bot[]{ 
				new Drag_Bot (opponent,drag_race) 
			};
		}
		
		public override void RaceStateChanged (RaceState oldState,RaceState newState,bool handled){
			base.RaceStateChanged (oldState,newState,handled);
		}
		
		/// <summary>
		/// While the race is in progress, the standard win check runs every frame and ends the race
		/// when the player finishes.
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
