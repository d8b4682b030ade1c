/*
 * Counts one collection item. Only Increment changes count and reports the new total and delta to
 * Manager; the constructor sets count without reporting.
 */
using UnityEngine;
using DB.Events;
using LanteTra.Common;



namespace DB.Progress.Collections
{
	public class Item
	{
		public readonly CollectionItemID id;

		public Item( CollectionItemID id, int count )
		{
			this.id = id;
			this.count = count;
		}

		public int count{ get; private set; }

		public void Increment( int delta, ResourceSource source )
		{
			count += delta;
			Manager.Collection_ItemCountChange( id, count, delta, source );
		}
	}
}
