/*
 * Base for menu tiles. It sets a size in screen-height units from TileSize, fetches the "mainMenu"
 * atlas for subclasses, and adds a full-size border drawn above a full-size back rect that
 * subclasses fill with content.
 */
using LanteTra.UI.Animations;
using LanteTra.UI;

namespace DB.GUI.MainMenu.Tiles{
	public class Tile : Rect {
		public enum TileSize{ micro, small, wide, tall }

		protected Border border;
		public TexturedRect back;
		protected Atlas atlas;
		public Tile(TileSize size):base(){

			switch( size ){
				// Sizes are fractions of screen height. For example, small is 0.421 × 0.296, which
				// is about 455 × 320 px on a 1080 px tall screen.
				case TileSize.micro:width = new ScreenHeight( 0.121f );height = new ScreenHeight( 0.121f );break;
				case TileSize.small:width = new ScreenHeight( 0.421f );height = new ScreenHeight( 0.296f );break;
				case TileSize.wide: width = new ScreenHeight( 0.630f );height = new ScreenHeight( 0.296f );break;
				case TileSize.tall: width = new ScreenHeight( 0.421f );height = new ScreenHeight( 0.586f );break;
			}
			// This only finds the atlas while MainMenu holds it locked.
			atlas = Atlas.Get("mainMenu");

			// The border sits at z-index 20 above the content and ignores events, so taps pass
			// through it to the tile.
			border = new Border( new ScreenHeight( 0.0486f ) )
				.SetSprite( atlas["tile.border"], new Unit( 37f ) )
				.Style("width:100%;height:100%;z-index:20;")
				.IgnoreEvents()
				.AppendTo(this) as Border;
			back = new TexturedRect()
				.Style("width:100%;height:100%;pixel-correction:0.0223#sh;")
				.AppendTo( this ) as TexturedRect;
		}

	}
}
