/*
 * Event payload pairing a StatisticPartition with its StatisticValues after a change.
 */
using UnityEngine;
using DB.Progress;

namespace DB.Events
{
    public class Statistic_Value_Changed : Event
    {
        public readonly StatisticPartition partition;
        public readonly StatisticValues values;

        public Statistic_Value_Changed(StatisticPartition partition, StatisticValues values)
        {
            this.partition = partition;
            this.values = values;
        }
    }
}
