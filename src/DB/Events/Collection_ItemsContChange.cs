/*
 * Event payload for a collection item change, holding the item, a delta, a count and the
 * ResourceSource.
 */
using UnityEngine;
using DB.Progress.Collections;

namespace DB.Events
{
    public class Collection_ItemsContChange : Event
    {
        public readonly CollectionItemID item;
        public readonly int delta;
        public readonly int count;
        public readonly ResourceSource source;

        /// <summary>
        /// The constructor takes count before delta, unlike the field order, and both are int, so
        /// swapped arguments still compile.
        /// </summary>
        public Collection_ItemsContChange(CollectionItemID item, int count, int delta, ResourceSource source)
        {
            this.delta = delta;
            this.count = count;
            this.item = item;
            this.source = source;
        }
    }
}
