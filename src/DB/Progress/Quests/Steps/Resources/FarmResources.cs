/*
 * Quest step that sums positive changes of one resource, from any source, toward needCount.
 * Spending and changes to other resources are ignored.
 */
using System;
using DB.Race;
using LanteTra;
using DB.Events;

namespace DB.Progress.Quests.Steps.Resources
{
    public class FarmResource : Incremental
    {
        public readonly ResourceID resource;

        public FarmResource(Quest quest, ResourceID resource, int needCount, int skipPrice) 
            : base(quest, needCount, skipPrice)
        {
            this.resource = resource;
            // The numeric resource value is appended to className, so steps for different
            // resources get distinct class names.
            className = "FarmResource_" + resource;
            name = Localization.GetFormatetString("quest.step.name.farmResource", Localization.GetString("resource.name." + (int)resource));
        }

        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onResource_CountChanged += ResourceChanged;
        }

        private void ResourceChanged(Resource_CountChanging evnt)
        {
            // Once the step is complete, further gains are ignored.
            if (complited)
            {
                return;
            }
            if (evnt.resource == resource && evnt.delta > 0)
            {
                // Adds the whole delta, so gaining 5 of the resource advances progress by 5.
                IncrementCount(evnt.delta);
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onResource_CountChanged -= ResourceChanged;
        }
    }
}
