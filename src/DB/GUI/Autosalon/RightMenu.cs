/*
 * Builds the right-side panel of the dealer screen: five stat rows, plus either a buy block with
 * silver and gold price buttons or a bought label. SetData fills the panel for the chosen car and
 * stores its dealer data. The buy buttons read that data when tapped and open a BuyWindow that
 * reports back to the salon's BuyCar. ParamData draws one stat as a name, a number and a bar
 * scaled against a fixed per-stat maximum.
 */
namespace DB.GUI.Autosalon {
	using LanteTra.UI;
	using UnityEngine;
	using LanteTra;
	using DB.Cars;
	using DB.Activty;
	using DB.Environments;

	public class RightMenu : TexturedRect
	{
		ParamData[] paramInfo;
		BuyButton silverButton;
		BuyButton goldButton;
		Element buyHolder;
		Element buyedLabel;
		readonly Autosalon salon;
		/// <summary>
		/// The buy handlers read this field at tap time, not at construction, so they use whatever
		/// SetData last stored.
		/// </summary>
		DealerInstanceData currentInstanceData;

		public RightMenu(Autosalon salon)
		{
			this.salon = salon;
			
			Style("width:0.39sh;height:100%;color:#000c;right:0px;pixel-correction:0,0,0.2092,0#sh;")
				.AppendToRoot();

			paramInfo = new ParamData[5];

			for(int i = 0; i < 5; i++)
			{
				ParamData t = new ParamData(i);
				// Rows are 0.093sh apart starting at 0.095sh, so the fifth row sits at 0.467sh.
				t.top = new Unit(0.093f * i + 0.095f, SUnit.screenHeight);
				paramInfo[i] = t;
				t.AppendTo(this);
			}
			
			// buyHolder groups the buy title and both buttons so SetData can hide or show them
			// together.
			buyHolder = new LanteTra.UI.Rect().Style("width:100%;height:0.25sh;top:0.55sh;").AppendTo(this);
			
			new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("autosalon.rMenu.buy")) 
				.Style("width:100%;top:0.005sh;height:0.05sh;color:#ccc;").AppendTo(buyHolder);
				
			silverButton = new BuyButton(false, ()=>
			{
				new BuyWindow(false, currentInstanceData, this.salon.BuyCar);
			}).Style("top:0.06sh;").AppendTo(buyHolder) as BuyButton;
				
			goldButton = new BuyButton(true, ()=>
			{
				new BuyWindow(true, currentInstanceData, this.salon.BuyCar);
			}).Style("top:0.15sh;").AppendTo(buyHolder) as BuyButton;
			
			
			buyedLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("autosalon.rMenu.buyed"))
				.Style("width:100%;top:0.64sh;height:0.05sh;").AppendTo(this);
		}


		public void SetData(Car targetCar, DealerInstanceData instanceData)
		{
			currentInstanceData = instanceData;
			
			// The indexes follow ParamData's switch: power, acceleration, speed, grip, then
			// transmissionTime, matching each row's icon and maximum.
			CarScores scores = targetCar.GetCarScores();
			paramInfo[0].SetValue(scores.power);
			paramInfo[1].SetValue(scores.acceleration);
			paramInfo[2].SetValue(scores.speed);
			paramInfo[3].SetValue(scores.grip);
			paramInfo[4].SetValue(scores.transmissionTime);

			silverButton.SetPrice(instanceData.silver);
			goldButton.SetPrice(instanceData.gold);
			
			// An owned car shows the bought label instead of the buy block, and the prices above
			// are set either way.
			if(Car.IsOwned(instanceData.model))
			{
				buyedLabel.Show();
				buyHolder.Hide();
			}
			else
			{
				buyedLabel.Hide();
				buyHolder.Show();
			}
		}
	}

	public class ParamData : LanteTra.UI.Rect
	{
		readonly Element progressBack;
		readonly Element progressFrwd;
		Label valueLabel;

		int maxValue;


		public ParamData(int param)
		{
			Style("width:100%;height:0.0763sh;color:#fff2;pixel-correction:0,0.0263,0,0.0197#sh;");
			
			
			TexturedRect icon = new TexturedRect().Style("z-index:20;").AppendTo(this) as TexturedRect;


			Atlas autosalon = Atlas.Get("autosalon");

			progressBack = new TexturedRect().SetSprite(autosalon["spec.back"])
				.Style("width:100%;pixel-correction:0,0,0,0.05#sh;bottom:0.0035sh;").AppendTo(this);


			progressFrwd = new TexturedRect().SetSprite(autosalon["spec.value"])
				.AppendTo(progressBack);


			Label paramName = new Label(new Unit(0.04f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
				.Style("width:0.2039sh;height:0.0460sh;left:0.078sh;top:0.005sh;").AppendTo(this) as Label;


			// SetValue replaces this initial text.
			valueLabel = new Label(new Unit(0.048f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).SetText("1250")
				.Style("width:0.0986sh;height:0.0460sh;right:0.005sh;top:-0.004sh;").AppendTo(this) as Label;

			// param picks the icon, the name key and the bar maximum for one of five stats.
			switch (param)
			{
				case 0:
					icon.SetSprite(autosalon["spec.power"]);
					paramName.SetText(Localization.GetString("autosalon.spec.power"));
					maxValue = 1250;
					break;
				case 1:
					icon.SetSprite(autosalon["spec.acceleration"]);
					paramName.SetText(Localization.GetString("autosalon.spec.accel"));
					maxValue = 800;
					break;
				case 2:
					icon.SetSprite(autosalon["spec.speed"]);
					paramName.SetText(Localization.GetString("autosalon.spec.speed"));
					maxValue = 800;
					break;
				case 3:
					icon.SetSprite(autosalon["spec.grip"]);
					paramName.SetText(Localization.GetString("autosalon.spec.grip"));
					maxValue = 1250;
					break;
				case 4:
					icon.SetSprite(autosalon["spec.gbx"]);
					paramName.SetText(Localization.GetString("autosalon.spec.gbx"));
					maxValue = 1000;
					break;
			}
		}

		public void SetValue(int score)
		{
			valueLabel.SetText(score.ToString(Helpers.numberFormat));
			// The bar width is the score as a percentage of maxValue, so a power score of 625
			// against 1250 gives 50%.
			progressFrwd.width = new Unit(((float)score / (float)maxValue) * 100f, SUnit.percent);
		}
	}
}
