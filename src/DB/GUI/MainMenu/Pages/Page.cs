/*
 * Page is the base for menu pages: a full-size rect with a centred, fixed-size container that
 * subclasses fill with tiles. PageTitle places a back tile and a title label at the top of a page,
 * and its back tile pops the owning page from the menu's stack.
 */
using LanteTra.UI;

using DB.Progress;

using DB.GUI.MainMenu.Tiles;
using DB.GUI.MainMenu.Tiles.Settinings;

namespace DB.GUI.MainMenu.Pages
{
	abstract public class Page:Rect
	{
		public Element container;
		public MainMenu menu{ get; private set; }
		/// <summary>
		/// menu is null until MainMenu.PushPage calls this, so page constructors cannot use it.
		/// </summary>
		public void SetMenu( MainMenu menu ){ this.menu = menu; }

		public Page():base(){
			Style("width:100%;height:100%;");
			// The container is 1.25 by about 0.586 screen heights, sized to fit a row of wide and
			// small tiles.
			container = new Rect().Style("width:1.25sh;height:0.5857sh;center:0px;top:0.160sh;").AppendTo( this );
		}
	}
	public class PageTitle :Rect{
		private Tile backButton;
		private Page page;
		public PageTitle(string title, Page page):base(){
			// This only finds the atlas while MainMenu holds it locked.
			var atlas = Atlas.Get("mainMenu");
			Style("height:0.1210sh;top:0.05sh;center:0px;");
			this.backButton = new Tile( Tile.TileSize.micro ).Style("left:0px;z-index:10;").AppendTo( this ) as Tile;
			backButton.back.SetSprite( atlas["tile.back.back"], SpriteSetMode.textureOnly );

			var titleLabel = new Label( new ScreenHeight(0.06f), TextAlign.left, TextVAlign.top )
				.SetText( title ).Style("width:100%;top:0.023sh;left:0.12sh;").AppendTo( this );

			this.page = page;
			backButton.onTap += TapOnBack;
		
		}

		private void TapOnBack(Element pSender, Event pEvent)
		{
			page.menu.PopPage();
		}
	}
}
