/*
 * Event payload carrying the Quest that was completed.
 */
using UnityEngine;
using DB.Progress.Quests;

namespace DB.Events
{
    public class Script_Complited : Event
    {
        public readonly Quest quest;

        public Script_Complited(Quest quest)
        {
            this.quest = quest;
        }
    }
}
