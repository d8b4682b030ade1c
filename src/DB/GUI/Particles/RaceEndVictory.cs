/*
 * Particle effect type deriving from LanteTra.UI.Particles, with an empty constructor.
 */
using UnityEngine;

using LanteTra.UI;

using DB.GUI.Controllers;

namespace DB.GUI.Particles
{
	public class RaceEndVictory : LanteTra.UI.Particles
	{
		public RaceEndVictory() {
		}
	}
}
