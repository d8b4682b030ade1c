/*
 * Event payload carrying the race that is beginning.
 */
using UnityEngine;
using DB.Race;

namespace DB.Events
{
    public class Race_Begin : Event
    {
        public readonly DB.Race.Race race;

        public Race_Begin(DB.Race.Race race)
        {
            this.race = race;
        }
    }
}
