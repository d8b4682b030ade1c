/*
 * Provides the drag race environment; it passes the race to the base Race environment and leaves
 * per-frame work to it.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;

using DB.Race;

using DB.Cars;

using DB.Physic.Car;

using DB.Progress.MetaData;


namespace DB.Environments.Races
{
	public class Drag : Race
	{
		public Drag (DB.Race.Race race) : base (race)
		{
		}


		public override void Update ()
		{
			base.Update ();
		}
	}
}
