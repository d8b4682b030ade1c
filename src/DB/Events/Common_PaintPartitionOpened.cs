/*
 * Event payload carrying the PaintPartition that was opened.
 */
using UnityEngine;
using DB.Cars;

namespace DB.Events
{
    public class Common_PaintPartitionOpened : Event
    {
        public readonly PaintPartition partition;

        public Common_PaintPartitionOpened(PaintPartition partition)
        {
            this.partition = partition;
        }
    }
}
