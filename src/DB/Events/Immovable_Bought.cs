/*
 * Event payload carrying the Immovable that was bought.
 */
using UnityEngine;
using DB.Immovables;

namespace DB.Events
{
    public class Immovable_Bought : Event
    {
        public readonly Immovable immovable;

        public Immovable_Bought(Immovable immovable)
        {
            this.immovable = immovable;
        }
    }
}
