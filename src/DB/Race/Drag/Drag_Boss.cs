/*
 * Drag race for an Activity_Boss. The constructor keeps the activity in bossActivity under that
 * type and does not use the region argument. Both overrides only call the Drag_Base versions, so
 * the race behaves like the base drag race.
 */
using UnityEngine;
using DB.Cars;
using DB.Boosters;
using DB.Physic.Car;
using DB.Progress.Quests;
using DB.Progress;
using DB.Activty;
using DB.Environments;

namespace DB.Race.Drag
{
    public class Drag_Boss : Drag_Base
    {
        private Activity_Boss bossActivity;

        public Drag_Boss(Activity_Boss activity, Region region) : base(activity)
        {
            bossActivity = activity;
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
