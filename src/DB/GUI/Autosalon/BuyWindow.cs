/*
 * Purchase dialog that asks the player for a name, charges either the gold or the silver price
 * from the dealer data, and then passes the entered name to the caller's callback. The constructor
 * builds the name field and a price button wired to BuyAction, and payment is taken only when the
 * name is non-empty and the balance covers the price.
 */
using UnityEngine;
using DB.Progress;
using DB.Cars;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Autosalon
{
	public class BuyWindow : NotificatorBase
	{
		private InputField input;
		private DealerInstanceData instanceData;
		private bool isGold;
		/// <summary>
		/// Receives the entered name only after the price has been deducted from the player's
		/// balance.
		/// </summary>
		private System.Action<string> buyCallback;
		public BuyWindow(bool isGold, DealerInstanceData instanceData, System.Action<string> buyCallback): base(Localization.GetString("autosalon.notification.title"), Localization.GetString("autosalon.notification.enterName"),true)
		{
			textLabel.top = 0.06f.sh();
			input = new InputField().Style("left:0.22sh;top:0.19sh;width:0.45sh;").AppendTo(this._container) as InputField;
			var button = new BuyButton(isGold,BuyAction).Style("width:0.35sh;bottom:0.03sh;left:0.27sh;").AppendTo(this._container) as BuyButton;
			button.SetPrice(isGold ? instanceData.gold : instanceData.silver);
			this.isGold = isGold;
			this.instanceData = instanceData;
			this.buyCallback = buyCallback;
		}
		private void BuyAction()
		{
			// An empty name flashes the prompt label red and back to white instead of buying; a
			// field that was never confirmed still holds null and counts as empty.
			if (string.IsNullOrEmpty(this.input.value))
				this.textLabel.Animate(0.33f,CurvesPrefab.smoothStop,new LanteTra.UI.Animations.Color(new Color(1,0.5f,0.5f))).Animate(0.33f,CurvesPrefab.smoothStop,new LanteTra.UI.Animations.Color(Color.white));
			else{	
				if (isGold){
					if (PlayerState.gold < instanceData.gold){
						// The popup receives the shortfall, e.g. a price of 50 gold with 30 held
						// shows 20, and nothing is charged.
						new Popup.NeedMoreGold(instanceData.gold - PlayerState.gold,true);
						return;
					}else PlayerState.AddGold(-instanceData.gold);
				}else{
					if (PlayerState.silver < instanceData.silver){
						new Popup.NeedMoreSilver(instanceData.silver - PlayerState.silver);
						return;
					}else PlayerState.AddSilver(-instanceData.silver,CurrencyStream.out_rims_buy);
				}
				this.buyCallback(this.input.value);
			}
		}
	}
}
