/*
 * The base panel for burger menu pages. It fills the menu, can add a back item that pops the
 * menu's content stack, and appends itself to the given menu when constructed.
 */
namespace DB.GUI.Garage.Burger
{
	using DB.PremiumShop;
	using LanteTra;
	using LanteTra.UI;

	public class ContentHolder : Rect
	{
		BurgerMenu menu;
		public ContentHolder(BurgerMenu menu, bool needBack = true)
		{
			Style("width:100%;height:100%;");
			if(needBack)
			{
				new MenuItem(Localization.GetString("garage.burger.back"),()=>{menu.PopContent();}).AppendTo(this);
			}
			this.menu = menu;

			AppendTo(menu);
		}
	}
}
