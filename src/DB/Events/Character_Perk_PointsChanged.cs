/*
 * Event payload carrying the PerkPointsState value after perk points change.
 */
using UnityEngine;
using DB.Progress;

namespace DB.Events
{
    public class Character_Perk_PointsChanged : Event
    {
        public readonly PerkPointsState points;

        public Character_Perk_PointsChanged(PerkPointsState points)
        {
            this.points = points;
        }
    }

}
