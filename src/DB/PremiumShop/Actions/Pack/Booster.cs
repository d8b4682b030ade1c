/*
 * A 36-hour offer that sells a consumable store package and opens a chest of ten boosters drawn
 * from five tier-3 types. OpenWindow builds buy or take buttons from the payment state. A purchase
 * goes through PackageBought into ApplayPackage, which opens the chest, saves, and sets the next
 * state from whether the store product still reports a receipt.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LanteTra.UI;
using LanteTra.Common;
using DB.GUI.Garage.Actions;
using DB.GUI;
using DB.IAP.Products;
using DB.IAP;


namespace DB.PremiumShop.Actions.Pack
{

	public class BoosterPack : ShopAction
	{
		int goldCost;
		/// <summary>
		/// Kept as a field so both the click handler and the store callback in OpenWindow can
		/// update the same button.
		/// </summary>
		NotificationButtonGreen button;
		ConsumableProduct storeProduct;
		static System.Action reservedAction;

		public BoosterPack() : base( ShopActionID.pack_boosters, true, true )
		{
			_iconTexture = null;
			goldCost  = 500;
		}

		protected override void Initialization()
		{
			base.Initialization();
			// 60*60*36 = 129600 seconds.
			SetExpireTime( 60*60*36 );
		}

		public override ActionWindoww OpenWindow()
		{
			var window = base.OpenWindow();
			var windowContainer = window.container;

			var bannerHolder = new TexturedRect()
				.Style( "width:100%;height:100%;z-index:-2;pixel-correction:0.082,0.002,0.002,0.002#sh;" )
				.Hide()
				.AppendTo( windowContainer ) as TexturedRect;

			string assetName = LanteTra.Localization.prefix + "_bmp_pack_booster";

			switch( _paymentState )
			{
				case ActionState.waitTimer:

					button = new NotificationButtonGreen( LanteTra.Localization.GetString( "actions.common.loadShopData" ),()=>
					{
						button.Disable( true );
						BuyRequest();
					} )
					.Style( "bottom:0.035sh;center:0.23sh;width:0.48sh;" )
					.AppendTo( windowContainer ) as NotificationButtonGreen;

					var notifi = new NotificationButton( LanteTra.Localization.GetString( "actions.common.loseChance" ),()=>
					{
						window.Close();
					} )
					.Style( "bottom:0.035sh;center:-0.23sh;width:0.44sh;" )
					.AppendTo( windowContainer ) as NotificationButton;

					bool loading = false;
					// loading is true only if ProcessProducts returned false. In that case the
					// button stays disabled until a success callback after the return enables it
					// and shows the price. Callbacks after the window is removed are ignored.
					loading = ! StoreManager.ProcessProducts( (s)=>
					{
						if( windowContainer.removed ) return;

						if( loading && s == StoreInitializationState.success ) button.Disable( false );

						if( s == StoreInitializationState.success )
						{
							storeProduct = StoreManager.GetReadyConsumable( "Package.Boosters" );
 							var meta = storeProduct._definition.metadata;
							button.SetLabelText( LanteTra.Localization.GetFormatetString( "actions.common.buyDonate", meta.localizedPriceString, meta.isoCurrencyCode) );
						}
					} );

					if( loading )
					{
						button.Disable( true ).SetLabelText( LanteTra.Localization.GetString( "actions.common.loadShopData" ) );
					}
				break;

				case ActionState.bought:

					var take = new NotificationButtonGreen( LanteTra.Localization.GetString( "actions.common.take" ),()=>
					{
						ApplayPackage();
					} )
					.Style( "bottom:0.035sh;center:0px;width:0.4sh;" )
					.AppendTo( windowContainer ) as NotificationButtonGreen;

				break;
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

		void BuyRequest()
		{
			storeProduct.BuyRequest( PackageBought );
		}

		void PackageBought()
		{
			if( _paymentState == ActionState.expired )
			{
				ShopAction.RestoreAction( this );
			}
			_paymentState = ActionState.bought;

			Progress.GameProgress.ImmediatelySave();

			// The content is granted immediately inside the purchase callback, without waiting for
			// a take click.
			ApplayPackage();
		}

		void ApplayPackage()
		{
			GetChestContent();

			Progress.GameProgress.ImmediatelySave();

			try
			{
				storeProduct = StoreManager.GetReadyConsumable( "Package.Boosters" );
				// After the grant, the state becomes complete if the product still has a receipt
				// and expired otherwise. If fetching the product throws, the offer returns to
				// waiting.
				_paymentState = storeProduct._definition.hasReceipt ? ActionState.complited : ActionState.expired;
			}catch
			{
				_paymentState = ActionState.waitTimer;
			}

			CloseWindow();
		}

		void GetChestContent()
		{
			CloseWindow();

			var boosters = new List<Boosters.BoosterId>( new Boosters.BoosterId[]
			{
				Boosters.BoosterId.car_sport_fuel_T3,
				Boosters.BoosterId.car_nitro_capacity_T3,
				Boosters.BoosterId.car_preheat_T3,
				Boosters.BoosterId.pers_shifting_T3,
				Boosters.BoosterId.pers_reaction_T3
			} );
			// Half the time there are 3 booster types, otherwise 4. Each starts at count 1, and 10
			// - entries extra units are added to random entries, so the total is always 10. For
			// example, 3 types get 7 extra units, and the fourth slot of chestCount stays unused.
			int chestEntryCount = UnityEngine.Random.value < 0.5f ? 3 : 4;
			var chestEntry = new Boosters.BoosterId[ chestEntryCount ];
			var chestCount = new int[]{ 1,1,1,1 };
			for( int i = 0; i < chestEntryCount; i++ )
			{
				// ExtrudeRandom is called on the local five-id list once per chest entry.
				chestEntry[ i ] = boosters.ExtrudeRandom();
			}

			for( int r = 0; r < 10 - chestEntryCount; r++ )
			{
				chestCount[ Random.Range( 0, chestEntryCount ) ]++;
			}

			List<Cards.BonusCard> content = new List<Cards.BonusCard>( 50 );
			for( int i = 0; i < chestEntryCount; i++ )
			{
				content.Add( new Cards.BoosterCard( chestEntry[ i ], chestCount[ i ] ) );
			}

			// The empty callback means opening the chest changes no action state.
			new Chest.CustomCards( content, "boosters" ).Open( Chest.OpenChestSource.action, ()=>{} );
		}
	}
}
