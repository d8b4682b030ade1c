/*
 * Event payload carrying a single opened flag for the free chest state.
 */
using UnityEngine;

namespace DB.Events
{
    public class Chests_FreeStateChanged : Event
    {
        public readonly bool opened;

        public Chests_FreeStateChanged(bool opened)
        {
            this.opened = opened;
        }
    }
}
