/*
 * Drag race for a ladder activity. The region argument is unused, and both overrides only call
 * Drag_Base, so the race behaves like the base drag race.
 */
using UnityEngine;
using DB.Cars;
using DB.Boosters;
using DB.Activty;
using DB.Race.Scripts.Drag;
using DB.Physic.Car;

namespace DB.Race.Drag
{
    public class Drag_Ladder : Drag_Base
    {

        public Drag_Ladder(Activity activity, Region region) : base(activity)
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
