/*
 * Event payload carrying the integer delta of fuel spent.
 */
using UnityEngine;

namespace DB.Events
{
    public class Resource_FuelSpend : Event
    {
        public readonly int delta;

        public Resource_FuelSpend(int delta)
        {
            this.delta = delta;
        }
    }
}
