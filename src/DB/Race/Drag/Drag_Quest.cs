/*
 * Drag race variant whose constructor sets enableUserControl to false. Its SetEnvironment,
 * RegisterMember and Update overrides only call the Drag_Base versions, so apart from that flag it
 * runs as a plain drag race.
 */
using UnityEngine;
using DB.Boosters;
using DB.Progress;
using DB.Progress.Quests;
using DB.Race.Scripts.Drag;
using DB.Activty;

namespace DB.Race.Drag
{
    public class Drag_Quest : Drag_Base
    {
        public Drag_Quest(Activity activity) : base(activity)
        {
            enableUserControl = false;
        }

        public override void SetEnvironment(Environments.Race environment)
        {
            base.SetEnvironment(environment);
        }

        public override void RegisterMember(RaceMember member)
        {
            base.RegisterMember(member);
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
        }
    }
}
