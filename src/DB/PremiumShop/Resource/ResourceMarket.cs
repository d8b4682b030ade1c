/*
 * Sells six resources at rising prices. Each purchase adds the resource's step to its next price,
 * and the first purchase starts a one-day timer; when that timer expires, every count returns to
 * zero. Update must be called regularly to detect the expiry and raise
 * onCooldownStateChanged(false); Buy raises the same event with true when it starts the timer.
 * Offsets index the parallel arrays built in Load, so Load must run first.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra;
using LanteTra.Common;

namespace DB.PremiumShop.Resource
{
	public static class ResourceMarket
	{
		static int _priceResetTimer = 0;

		static int[] basePrice;
		static int[] stepPrice;
		static int[] resourceBought;
		static ResourceID[] resources;

		public static int priceCooldownTime
		{
			get{ return _priceResetTimer; }
		}

		public static event System.Action<bool> onCooldownStateChanged;

		public static int GetPrice( int offset )
		{
			int bp = basePrice[ offset ];
			int bx = resourceBought[ offset ];
			int sp = stepPrice[ offset ];

			// For example, plastic is offset 2 with base 40 and step 5; after 3 purchases its
			// price is 40 + 5*3 = 55.
			return bp + sp * bx;
		}

		public static int GetPriceTier( int offset )
		{
			int tier = resourceBought[ offset ];
			return tier;
		}

		public static void Buy( int offset )
		{
			DB.Resource.GetResource( resources[ offset ] ).AddCount( 1, ResourceSource.premShop );
			resourceBought[ offset ] ++;

			if( _priceResetTimer == 0 )
			{
				// Stores an absolute local time 86400 seconds ahead. Later purchases do not extend
				// it.
				_priceResetTimer = Application.localTime + (24*60*60);
				if( onCooldownStateChanged != null ) onCooldownStateChanged( true );
			}
		}

		public static void Load( Dictionary<string, object> data )
		{
			resources = new ResourceID[]{
				ResourceID.metall,
				ResourceID.aluminium,
				ResourceID.plastic,
				ResourceID.lubricate,
				ResourceID.chip,
				ResourceID.rubber,
			};
			basePrice = new int[]{
				25,
				25,
				40,
				70,
				60,
				80
			};
			stepPrice = new int[]{
				5,
				5,
				5,
				15,
				10,
				20
			};

			resourceBought = new int[ resources.Length ];

			_priceResetTimer = data.GetInt( "cooldown" );
			// A stored timer that is 0 or already past clears the cooldown and leaves every count
			// at zero, so earlier purchases no longer raise prices.
			if( _priceResetTimer <= Application.localTime )
			{
				_priceResetTimer = 0;
			}
			if( _priceResetTimer > 0 )
			{
				var stored = data.GetArray( "count", resources.Length );
				for( int i = 0; i < resourceBought.Length; i++ )
				{
					resourceBought[ i ] = stored.GetInt( i );
				}
			}
		}

		public static void Save( StringBuilder stream )
		{
			stream.Append( '{' );
			stream.Append( "\"cooldown\":").Append( _priceResetTimer );
			stream.Append( ",\"count\":[" );
			for( int i = 0; i < resourceBought.Length; i++ )
			{
				if( i != 0 ) stream.Append(',');
				stream.Append( resourceBought[ i ] );
			}
			stream.Append( ']' );
			stream.Append( '}' );
		}

		public static void Update()
		{
			if( _priceResetTimer != 0 )
			{
				if( _priceResetTimer <= Application.localTime )
				{
					_priceResetTimer = 0;
					for( int i = 0; i < resourceBought.Length; i++ )
					{
						resourceBought[ i ] = 0;		
					}
					if( onCooldownStateChanged != null ) onCooldownStateChanged( false );
				}
			}
		}
	}
}
