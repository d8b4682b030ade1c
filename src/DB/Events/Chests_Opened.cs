/*
 * Event payload for an opened chest, holding the chest and the OpenChestSource of the opening.
 */
using UnityEngine;
using DB.Chest;

namespace DB.Events
{
    public class Chests_Opened : Event
    {
        public readonly DB.Chest.Chest chest;
        public readonly OpenChestSource source;

        public Chests_Opened(DB.Chest.Chest chest, OpenChestSource source)
        {
            this.chest = chest;
            this.source = source;
        }
    }
}
