/*
 * Event payload carrying the Quest that was added.
 */
using UnityEngine;
using DB.Progress.Quests;

namespace DB.Events
{
    public class Script_Added : Event
    {
        public readonly Quest quest;

        public Script_Added(Quest quest)
        {
            this.quest = quest;
        }
    }
}
