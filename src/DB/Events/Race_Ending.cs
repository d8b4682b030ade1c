/*
 * Event payload for a race that is ending, with the race and its ProgressState.
 */
using UnityEngine;
using DB.Race;
using DB.Activty;
using DB.Physic.Car;

namespace DB.Events
{
    public class Race_Ending : Event
    {
        public readonly ProgressState state;
        public readonly DB.Race.Race race;

        public Race_Ending(DB.Race.Race race, ProgressState state)
        {
            this.state = state;
            this.race = race;
        }
    }
}
