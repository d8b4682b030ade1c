/*
 * A rounded button whose label shows a price next to a gold or silver currency icon. The currency
 * is fixed at construction, and the text stays empty until SetPrice is called.
 */
namespace DB.GUI.Autosalon
{
	using LanteTra.UI;
	using LanteTra;

	public class BuyButton : ButtonShared
	{
		bool isGold;
		
		public BuyButton(bool isGold, System.Action onTap)
			: base(string.Empty, onTap, TextureSprite.roundBig)
		{
			Style("height:0.095sh;width:0.3026sh;center:0px;");
			
			// The embed process lets the label render the inline icon tag that SetPrice writes.
			label.SetFontSize(new Unit(0.06f, SUnit.screenHeight))
				.SetEmbedProcess( (te)=> Helpers.DescIconDrow_60(te))
				.Style("top:0.009sh;height:0.1sh;");

			this.isGold = isGold;
		}

		public void SetPrice(int price)
		{
			// isGold only picks the icon tag, and the price uses the N format under
			// Helpers.numberFormat.
			if(isGold)
				SetLabelText(string.Format(Helpers.numberFormat, "<* e:gold.huge;></>  {0:N}", price));
			else
				SetLabelText(string.Format(Helpers.numberFormat, "<* e:silver.huge;></>  {0:N}", price));
		}
	}
}
