/*
 * Event payload naming a booster and the race member using it; both fields are set once in the
 * constructor.
 */
using UnityEngine;
using DB.Boosters;
using DB.Race;


namespace DB.Events
{
    public class Booster_Using : Event
    {
        public readonly Booster booster;
        public readonly RaceMember member;

        public Booster_Using(Booster booster, RaceMember member)
        {
            this.booster = booster;
            this.member = member;
        }


    }
}
