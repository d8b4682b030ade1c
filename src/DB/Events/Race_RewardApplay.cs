/*
 * Event payload for a race reward, with the race and integer silver and expa amounts.
 */
using UnityEngine;
using DB.Race;

namespace DB.Events
{
    public class Race_RewardApplay : Event
    {
        public readonly DB.Race.Race race;
        public readonly int silver;
        public readonly int expa;

        public Race_RewardApplay(DB.Race.Race race, int silver, int expa)
        {
            this.race = race;
            this.silver = silver;
            this.expa = expa;
        }
    }
}
