/*
 * Event payload carrying the PerkID of a learned perk.
 */
using UnityEngine;
using DB.Progress;

namespace DB.Events
{
	public class Character_Perk_Lerned : Event 
	{
		public readonly PerkID perk;

		public Character_Perk_Lerned(PerkID perk)
		{
			this.perk = perk;
		}
	}
}
