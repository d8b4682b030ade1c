/*
 * A limited-time shop offer that sells a store package, then grants 700 gold and an NSX car.
 * OpenWindow shows a banner and, depending on the payment state, either a buy button for the store
 * product or a take button. The purchase callback PackageBought saves progress and schedules
 * ApplayPackage, which adds the car and marks the action complete. storeProduct is filled in by
 * the store callback in OpenWindow and is then used by BuyRequest.
 */
using UnityEngine;
using System.Text;
using DB.IAP.Products;
using DB.IAP;


namespace DB.PremiumShop.Actions.Car
{
	public class HondaNSX : ShopAction
	{
		Package_Driver storeProduct;
		/// <summary>
		/// Guards ApplayPackage so the car is added at most once per instance, even if both the
		/// take button and the deferred call run.
		/// </summary>
		bool applayInPrgress = false;

		public HondaNSX() : base( ShopActionID.cars_NSX, false, true )
		{
			_iconTexture = "cars_40";
			_paymentState = ActionState.waitTimer;
		}

		protected override void Initialization()
		{
			base.Initialization();
			// 60*60*24*2 - 1 = 172799 seconds, one second short of two days.
			SetExpireTime( 60*60*24 * 2 - 1 );
		}

		public override GUI.Garage.Actions.ActionWindoww OpenWindow()
		{
			var window = base.OpenWindow();

			var windowContainer = window.container;

			var bannerHolder = new LanteTra.UI.TexturedRect()
				.Style( "width:100%;height:100%;z-index:-2;pixel-correction:0.082,0.002,0.002,0.002#sh;" )
				.Hide()
				.AppendTo( windowContainer ) as LanteTra.UI.TexturedRect;

			string assetName = LanteTra.Localization.prefix + "_bmp_car_40";

			// The bundle loads when the window opens and unloads when it closes. The banner stays
			// hidden until the texture callback shows it.
			LanteTra.BundleManager.LoadBundle( "textures/gui/actions/" + LanteTra.Localization.prefix + "/" + assetName, assetName );
			window.onClosed += ()=>
			{
				LanteTra.BundleManager.UnloadBundle( assetName );
			};
			LanteTra.BundleManager.GetBundle( assetName, (b)=>
			{
				var texture = b.GetObjectOrNull<Texture>( "background" );

				if( texture != null )
				{
					bannerHolder.SetTexture( texture ).Show();
				}else
				{
					throw new System.Exception( "Action backgorund texture not found Beginner:" + LanteTra.Localization.prefix );
				}

			} );


			switch( _paymentState )
			{
				case ActionState.waitTimer:

					// The button is declared before it is assigned so its click handler can refer
					// to it. A click disables it, so a second purchase request cannot start.
					GUI.NotificationButtonGreen button = null;
					button = new GUI.NotificationButtonGreen( LanteTra.Localization.GetString( "actions.common.loadShopData" ),()=>
					{
						button.Disable( true );
						BuyRequest();
					} )
					.Style( "bottom:0.035sh;center:0.23sh;width:0.48sh;" )
					.AppendTo( windowContainer ) as GUI.NotificationButtonGreen;

					var notifi = new GUI.NotificationButton( LanteTra.Localization.GetString( "actions.common.loseChance" ),()=>
					{
						window.Close();
					} )
					.Style( "bottom:0.035sh;center:-0.23sh;width:0.44sh;" )
					.AppendTo( windowContainer ) as GUI.NotificationButtonGreen;

					bool loading = false;
					// loading is true only when ProcessProducts returned false. The callback
					// re-enables the button only if it runs after that return; a callback made
					// during the call only sets the price label. The callback returns early if the
					// window was already removed.
					loading = ! StoreManager.ProcessProducts( (s)=>
					{
						if( windowContainer.removed ) return;

						if( loading && s == StoreInitializationState.success ) button.Disable( false );

						if( s == StoreInitializationState.success )
						{
							storeProduct = StoreManager.GetProduct<Package_Driver>();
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

					var take = new GUI.NotificationButtonGreen( LanteTra.Localization.GetString( "actions.common.take" ),()=>
					{
						ApplayPackage();
					} )
					.Style( "bottom:0.035sh;center:0px;width:0.4sh;" )
					.AppendTo( windowContainer ) as GUI.NotificationButtonGreen;

				break;
			}
			

			return window;
		}

		void BuyRequest()
		{
			storeProduct.BuyRequest( PackageBought );
		}

		void PackageBought()
		{
			// Grants gold, restores an expired action before marking it bought, and saves at once.
			// The car itself is added after the current update.
			Progress.PlayerState.AddGold( 700 );
			if( _paymentState == ActionState.expired )
			{
				ShopAction.RestoreAction( this );
			}
			_paymentState = ActionState.bought;

			Progress.GameProgress.ImmediatelySave();

			LanteTra.Application.ExecuteAfterUpdate( ApplayPackage );
		}

		void ApplayPackage()
		{
			if( applayInPrgress )
			{
				return;
			}
			applayInPrgress = true;

			var definition = Cars.CarDefenition.ParceInstanceDefinitionFromResource( "carsInstance/package/driver.nsx" );
			var instance = new Cars.Car( definition, LanteTra.Environment.current );
			DB.Cars.Car.AddToOwning( instance );

			CloseWindow();

			_paymentState = ActionState.complited;

			DB.Progress.GameProgress.ForseSave();
		}
	}
}
