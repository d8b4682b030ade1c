/*
 * Event payload carrying the Immovable being upgraded.
 */
using UnityEngine;
using DB.Immovables;

namespace DB.Events
{
    public class Immovable_Upgrade : Event
    {
        public readonly Immovable immovable;

        public Immovable_Upgrade(Immovable immovable)
        {
            this.immovable = immovable;
        }
    }
}
