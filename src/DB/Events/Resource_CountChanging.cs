/*
 * Event payload for a resource count change: which ResourceID, the signed integer delta, and the
 * ResourceSource.
 */
using UnityEngine;

namespace DB.Events
{
    public class Resource_CountChanging : Event
    {
        public readonly ResourceID resource;
        public readonly int delta;
        public readonly ResourceSource source;

        public Resource_CountChanging(ResourceID resource, int delta, ResourceSource source)
        {
            this.resource = resource;
            this.delta = delta;
            this.source = source;
        }
    }
}
