/*
 * Keeps one Item per collection id in an array indexed by the id's number. Load must run before
 * GetItems. Save writes the counts back in the same order, so index i always matches id i.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;


namespace DB.Progress.Collections
{
	public static class Storage
	{
		static Item[] items;

		public static void Init()
		{
		}

		public static Item GetItems( CollectionItemID item )
		{
			int id = (int)item;
			return items[id];
		}

		public static void Load( Dictionary<string, object> json )
		{
			// Load always creates exactly four items, reading counts from the "list" array by
			// position.
			int count = 4;
			items = new Item[count];

			List<object> rawList = json.GetArray( "list" );
			for( int i = 0; i < items.Length; i++ )
			{
				var item = new Item( (CollectionItemID)i, rawList.GetInt(i) );
				items[i] = item;	
			}
		}

		public static void Save( StringBuilder stream )
		{
			stream.Append('{');
			stream.Append( "\"list\":[" );
			for( int i = 0; i < items.Length; i++ )
			{
				if( i != 0 ) stream.Append( ',' );
				stream.Append( items[i].count );
			}
			stream.Append( ']' );
			stream.Append('}');
		}
	}
}
