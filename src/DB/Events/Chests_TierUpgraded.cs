/*
 * Event payload carrying the new chest tier as an integer.
 */
using UnityEngine;
using DB.Chest;
using DB.Boosters;

namespace DB.Events
{
    public class Chests_TierUpgraded : Event
    {
        public readonly int tier;

        public Chests_TierUpgraded(int tier)
        {
            this.tier = tier;
        }
    }
}
