/*
 * Wide tile that shows the flag and name images for the current localization prefix, taken from
 * the "languageSelect" atlas, which it locks on creation and unlocks in Remove. A tap opens
 * LanguageSelect, and its callback prepares an application restart.
 */
using LanteTra.UI;


using LanteTra;
namespace DB.GUI.MainMenu.Tiles{
public class Languages:Tile{
	Atlas languageAtlas;
	public Languages():base(TileSize.wide){
		back.SetSprite( atlas["tile.back.language"], SpriteSetMode.textureOnly );
		languageAtlas = Atlas.LockTemporary( "texture/gui/atlas/language/", "languageSelect" );
		string pref = Localization.prefix;
		var flag = new TexturedRect()
				.SetSprite( languageAtlas[ "flag_" + pref ]*0.8f, SpriteSetMode.textureAndSize)
				.Style("center:0px;top:0px;")
				.AppendTo( back ) as TexturedRect;
		var loc = new TexturedRect()
				.SetSprite( languageAtlas[ "text_" + pref ]*0.9f, SpriteSetMode.textureAndSize)
				.Style("center:0px;bottom:0.01sh;")
				.AppendTo( back ) as TexturedRect;

			onTap += tapAction;
	}
	private void tapAction (Element pSender, Event pEvent){
		new LanguageSelect(
			local=>{
				// The chosen value is not read here; the callback only prepares the restart.
				Application.PrepareToRestert( ()=>{});
			},
			true
		);
	}
	public override void Remove (){
		base.Remove ();
		Atlas.UnlockTemporary( "languageSelect" );
	}
}}
