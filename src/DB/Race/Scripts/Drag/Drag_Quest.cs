/*
 * Quest drag race that keeps a reference to its race and otherwise relies entirely on the shared
 * Drag_Base flow.
 */
using DB.Race.Drag;
using DB.Environments;
using DB.Race.Bots.Drag;
using DB.Cars;
using LanteTra;
using DB.Physic.Car;
using UnityEngine;
using DB.GUI.Cameras;
using DB.GUI.Race.RaceEnded;
using DB.Race.Bots;
using DB.GUI.Race;
using DB.Events;
using Base = DB.Race.Drag.Drag_Base;

namespace DB.Race.Scripts.Drag
{
	public class Drag_Quest : Drag_Base
	{
		protected Base quest_race;
		
		public Drag_Quest(DB.Race.Drag.Drag_Quest race):base(race){
			this.quest_race = race;
		}
	}
}
