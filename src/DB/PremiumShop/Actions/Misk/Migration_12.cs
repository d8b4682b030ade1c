/*
 * A one-off action that hands stored resources, boosters, experience, silver and gold back to the
 * player as a chest of cards. SetStorage takes the amounts from existing save dictionaries, and
 * ParseJSON and ToJSON keep them with the action between sessions. GetChestContent turns the
 * amounts into cards when the take button is pressed, and ChestOpened then marks the action
 * complete. The take button appears only once region 0 has a boss level of at least 1; otherwise
 * the window shows only a close button.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra;
using LanteTra.Common;
using LanteTra.UI;
using DB.GUI;
using DB.GUI.Garage.Actions;
using DB.Progress;
using DB.Boosters;

namespace DB.PremiumShop.Actions.Misk
{

	public class Migration_12 : ShopAction
	{
		int[] resources;
		int[] boosters;
		int expa;
		int money;
		int gold;



		public Migration_12() : base( ShopActionID.misk_nigration_12, false, false )
		{
			_iconTexture = "misk_migration_12";
		}

		public void SetStorage( Dictionary<string, object> resources, Dictionary<string, object> boosters
			, Dictionary<string, object> player
		)
		{
			// Copies each "amount" array into the fields and zeroes the source entries in place,
			// so the amounts then exist only in this action. "opened" is removed from the
			// resources dictionary.
			var res = resources.GetArray( "amount", 10 );
			resources.Remove( "opened" );
			this.resources = new int[ res.Count ];
			for( int i = 0; i < this.resources.Length; i++ )
			{
				this.resources[ i ] = res.GetInt( i );
				res[ i ] = 0;
			}

			var bst = boosters.GetArray( "amount", 10 );
			this.boosters = new int[ bst.Count ];
			for( int i = 0; i < this.boosters.Length; i++ )
			{
				this.boosters[ i ] = bst.GetInt( i );
				bst[ i ] = 0;
			}
			// The player dictionary uses the keys "exp", "silver" and "gold". The action's own
			// saved form uses "expa", "money" and "gold" instead.
			expa = player.GetInt( "exp" );
			money = player.GetInt( "silver" );
			gold = player.GetInt( "gold" );
		}


		protected override void Initialization()
		{
			base.Initialization();
		}

		public override ActionWindoww OpenWindow()
		{
			var window = base.OpenWindow();
			var windowContainer = window.container;

			var bannerHolder = new LanteTra.UI.TexturedRect()
				.Style( "width:100%;height:100%;z-index:-2;pixel-correction:0.082,0.002,0.002,0.002#sh;" )
				.Hide()
				.AppendTo( windowContainer ) as LanteTra.UI.TexturedRect;

			string assetName = LanteTra.Localization.prefix + "_bmp_migration";

			if( DB.Activty.Region.Get( 0 ).currentBossLevel >= 1 )
			{
				new NotificationButtonGreen( Localization.GetString( "actions.migration.take" ), GetChestContent )
				.Style( "bottom:0.01sh;right:0.01sh;width:0.4sh;" )
				.AppendTo( windowContainer );
			}else
			{
				new NotificationButton( Localization.GetString( "actions.migration.close" ), window.Close )
				.Style( "bottom:0.01sh;right:0.01sh;width:0.4sh;" )
				.AppendTo( windowContainer );
			}

			LanteTra.BundleManager.LoadBundle( "textures/gui/actions/" + LanteTra.Localization.prefix + "/" + assetName, assetName );
			window.onClosed += ()=>
			{
				LanteTra.BundleManager.UnloadBundle( assetName );
			};
			LanteTra.BundleManager.GetBundle( assetName, (b)=>
			{
				var texture = b.GetObjectOrNull<UnityEngine.Texture>( "background" );

				if( texture != null )
				{
					bannerHolder.SetTexture( texture ).Show();
				}else
				{
					throw new System.Exception( "Action backgorund texture not found Beginner:" + LanteTra.Localization.prefix );
				}

			} );
			return window;
		}

		void GetChestContent()
		{
			CloseWindow();

			// Cards go in this order: silver, gold, experience, a fixed 5000 gold, then resources
			// and boosters.
			List<Cards.BonusCard> content = new List<Cards.BonusCard>( 50 );
			content.Add( new Cards.SilverCard( money ) );
			content.Add( new Cards.GoldCard( gold ) );
			content.Add( new Cards.ExpaCard( expa ) );
			content.Add( new Cards.GoldCard( 5000 ) );

			for( int i = 0; i < resources.Length; i++ )
			{
				// Resource indices of 58 and above, and booster indices of 40 and above, are
				// ignored. Counts below 1 and ids with no matching resource or booster are
				// skipped. For example, resources [0,3] yield a single ResourceCard for id 1 with
				// count 3.
				if( i >= 58 )
				{
					break;
				}
				var count = resources[ i ];
				if( count < 1 ) continue;

				var res = DB.Resource.GetResource( (ResourceID)i );
				if( res != null )
				{
					content.Add( new Cards.ResourceCard( res.id, count ) );
				}
			}
			for( int i = 0; i < boosters.Length; i++ )
			{
				if( i >= 40 )
				{
					break;
				}
				var count = boosters[ i ];
				if( count < 1 ) continue;

				var book = Booster.GetBooster( (BoosterId)i );
				if( book != null )
				{
					content.Add( new Cards.BoosterCard( book.id, count ) );
				}
			}

			new Chest.CustomCards( content, "small" ).Open( Chest.OpenChestSource.action, ChestOpened );

		}

		void ChestOpened()
		{
			_paymentState = ActionState.complited;
		}

		protected override void ParseJSON( Dictionary<string, object> root )
		{
			base.ParseJSON( root );

			// Reads the "res" and "bst" arrays and the three totals that ToJSON writes after the
			// base fields.
			var resources = root.GetArray( "res", 10 );
			this.resources = new int[ resources.Count ];
			for( int i = 0; i < this.resources.Length; i++ )
			{
				this.resources[ i ] = resources.GetInt( i );
			}

			var boosters = root.GetArray( "bst", 10 );
			this.boosters = new int[ boosters.Count ];
			for( int i = 0; i < this.boosters.Length; i++ )
			{
				this.boosters[ i ] = boosters.GetInt( i );
			}
			expa = root.GetInt("expa");
			money = root.GetInt( "money" );
			gold = root.GetInt("gold");
		}

		protected override void ToJSON( StringBuilder stream )
		{
			base.ToJSON( stream );
			// Each field starts with a comma because base.ToJSON has already written earlier
			// fields into the same object.
			stream.Append( ",\"expa\":" ).Append(expa);
			stream.Append( ",\"money\":" ).Append(money);
			stream.Append( ",\"gold\":" ).Append(gold);

			stream.Append( ",\"res\":[" );
			for( int i = 0; i < resources.Length; i++ )
			{
				if( i != 0 ) stream.Append( ',' );
				stream.Append( resources[i] );
			}
			stream.Append( "]" );

			stream.Append( ",\"bst\":[" );
			for( int i = 0; i < boosters.Length; i++ )
			{
				if( i != 0 ) stream.Append( ',' );
				stream.Append( boosters[i] );
			}
			stream.Append( "]" );

		}
	}
}
