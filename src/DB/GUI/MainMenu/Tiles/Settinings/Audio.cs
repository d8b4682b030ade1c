/*
 * Tall settings tile with a title and three labelled sliders for the music, car and environment
 * volumes. Each slider starts from the matching Config.audio value and writes every change back to
 * it. Only the music slider also pushes its value to MusicManager.globalVolume straight away. The
 * other two only update Config.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;

using LanteTra.UI.Advanced;
using DB.GUI.MainMenu.Tiles;

namespace DB.GUI.MainMenu.Tiles.Settinings{
	public class Audio:Tile {		
		public Audio():base(TileSize.tall){
		back.SetSprite( atlas["tile.back.audio"], SpriteSetMode.textureOnly );
		var titleHolder = new TexturedRect()
			.Style ("width:100%;height:0.0697sh;top:0px;color:#000c;")
			.AppendTo( back );
		var titleLabel = new Label (new ScreenHeight (0.046f), TextAlign.center, TextVAlign.top)
			.SetText (Localization.GetString("mainMenu.settings.audio.title"))
			.Style ("width:100%;top:0.005sh;")
			.AppendTo (titleHolder);

		var musicLabel = new Label (new ScreenHeight (0.05f), TextAlign.left, TextVAlign.top)
			.SetText (Localization.GetString("garage.burger.audio.music"))
			.Style ("width:85%;height:0.05sh;center:0px;top:0.09sh;")
			.AppendTo (back);
		var musicSlider = new SettiningFloatSlider (0, 1, Config.audio.music);
		musicSlider.Style("top:0.15sh;center:0px;width:90%;").AppendTo( back );

		var carsLabel = new Label (new ScreenHeight (0.05f), TextAlign.left, TextVAlign.top)
			.SetText (Localization.GetString("garage.burger.audio.cars"))
			.Style ("width:85%;height:0.05sh;center:0px;top:0.24sh;")
			.AppendTo (back);
		var carsSlider = new SettiningFloatSlider (0, 1, Config.audio.cars);
		carsSlider.Style("top:0.30sh;center:0px;width:90%;").AppendTo( back );

		var envLabel = new Label (new ScreenHeight (0.05f), TextAlign.left, TextVAlign.top)
			.SetText (Localization.GetString("garage.burger.audio.env"))
			.Style ("width:85%;height:0.05sh;center:0px;top:0.39sh;")
			.AppendTo (back);
		// The environment range starts at 0.1, so this slider cannot set that volume below 0.1.
		var envSlider = new SettiningFloatSlider (0.1f, 1f, Config.audio.environment);
		envSlider.Style("top:0.45sh;center:0px;width:90%;").AppendTo( back );


		musicSlider.onChange += (s, v)=>{
			// The music volume is applied at once as well as stored, so the change is heard while
			// dragging.
			MusicManager.globalVolume = v;
			Config.audio.music = v;
		};
		carsSlider.onChange += (s, v)=>{
			Config.audio.cars = v;
		};
		envSlider.onChange += (s, v)=>{
			Config.audio.environment = v;
		};



		}

	}
}
