/*
 * Event payload carrying the Quest being removed.
 */
using UnityEngine;
using DB.Progress.Quests;

namespace DB.Events
{
    public class Script_Remove : Event
    {
        public readonly Quest quest;

        public Script_Remove(Quest quest)
        {
            this.quest = quest;
        }
    }
}
