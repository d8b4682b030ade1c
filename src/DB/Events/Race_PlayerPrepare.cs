/*
 * Event payload holding the player's RaceMember and the race being prepared.
 */
using UnityEngine;
using DB.Race;


namespace DB.Events
{
    public class Race_PlayerPrepare : Event
    {
        public readonly RaceMember player;
        public readonly DB.Race.Race race;

        public Race_PlayerPrepare(RaceMember player, DB.Race.Race race)
        {
            this.player = player;
            this.race =race;
        }

    }
}
