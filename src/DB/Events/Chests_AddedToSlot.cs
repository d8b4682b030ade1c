/*
 * Event payload carrying the chest that was added to a slot.
 */
using UnityEngine;


namespace DB.Events
{
    public class Chests_AddedToSlot : Event
    {
        public readonly DB.Chest.Chest chest;

        public Chests_AddedToSlot(DB.Chest.Chest chest)
        {
            this.chest = chest;
        }
    }
}
