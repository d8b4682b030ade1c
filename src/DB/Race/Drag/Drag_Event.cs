/*
 * Drag race for an Activity_Event. The region argument is unused, and both overrides only call
 * Drag_Base, so the race behaves like the base drag race.
 */
using UnityEngine;
using DB.Physic.Car;
using DB.Race.Scripts.Drag;
using DB.Activty;
using DB.Boosters;
using DB.Cards;

namespace DB.Race.Drag
{
    public class Drag_Event : Drag_Base
    {
        public Drag_Event(Activity_Event activity, Region region) : base(activity)
        {

        }

        public override void SetEnvironment(Environments.Race environment)
        {
            base.SetEnvironment(environment);
        }

        public override void RegisterMember(RaceMember member)
        {
            base.RegisterMember(member);
        }
    }
}
